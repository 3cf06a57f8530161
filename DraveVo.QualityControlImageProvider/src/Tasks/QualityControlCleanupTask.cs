/*
 * Releases the QC images that QualityControlTask stored under the shared key and deletes their
 * temporary files, so it must run after that task. Nothing happens unless ShowQC is set, which is
 * the same condition under which the images are stored.
 */
using DraveVo.Core.Configuration;
using DraveVo.Core.Tasks;
using DraveVo.Data.Providers;
using DraveVo.QualityControlImageProvider.Constants;
using DraveVo.QualityControlImageProvider.Model;

namespace DraveVo.QualityControlImageProvider.Tasks
{
    public class QualityControlCleanupTask : DraveVoTask
    {
        protected override async Task Process()
        {
            var config = DataProvider.GetData<ProcessingConfiguration>();

            if (config.ShowQC)
            {
                // get qcData
                var qcDataObj = DataProvider[Global.QcDataProviderKey];
                if (qcDataObj is not null)
                {
                    // A non-null value of another type only logs a warning; the as-cast then
                    // yields null and nothing is disposed.
                    if (qcDataObj is not QCData)
                    {
                        Log.Warn($"qcData is not {nameof(QCData)}??? Pfft.");
                    }

                    var qcData = qcDataObj as QCData;

                    Log.Info("Deleting temp image files from qc...");
                    qcData?.DisposeWithDelete();
                }
            }
        }
    }
}

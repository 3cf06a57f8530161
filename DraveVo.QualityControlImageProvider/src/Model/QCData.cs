/*
 * Bundles four QC images with the paths of their source files; DisposeWithDelete releases the
 * images, then deletes each file in the background.
 */
using System.Drawing;

namespace DraveVo.QualityControlImageProvider.Model
{
    public class QCData : IDisposable
    {
        public Image Image1 { get; set; }
        public Image Image2 { get; set; }
        public Image ImagePca { get; set; }
        public Image ImageCorr { get; set; }
        public List<string> FilePaths { get; set; } = new List<string>();


        public void DisposeWithDelete()
        {
            // The images must be disposed first, because Image.FromFile keeps its file open until
            // the image is disposed.
            Dispose();

            foreach (var filePath in FilePaths)
            {
                // Each deletion runs unawaited and swallows errors, so a file that cannot be
                // deleted is left in place.
                Task.Run(() =>
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }
        }

        public void Dispose()
        {
            Image1?.Dispose();
            Image2?.Dispose();
            ImagePca?.Dispose();
            ImageCorr?.Dispose();
        }
    }
}

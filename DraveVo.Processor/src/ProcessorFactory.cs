/*
 * Picks a task sequence from the runtime type of the configuration's primary data source and wraps
 * it in a ProcessPipeline that runs the tasks in list order. A Proteome Discoverer source must
 * first pass a check on the additional data provider. Its SubsetMap is then shared by the read
 * task and the quality control task. A Spectronaut source is turned into MsReport input and
 * post-processed before the MsReport read. An MsReport source is read directly. Every supported
 * source ends with an Excel export.
 */
using System;
using System.Collections.Generic;
using log4net;
using DraveVo.Core;
using DraveVo.Core.Configuration;
using DraveVo.Core.Tasks;
using DraveVo.Data.Providers;
using DraveVo.ExternalInterface.MsReportAnalysis.Tasks;
using DraveVo.In.MsReport;
using DraveVo.In.MsReport.Tasks;
using DraveVo.In.ProteomeDiscoverer;
using DraveVo.In.ProteomeDiscoverer.Model;
using DraveVo.In.ProteomeDiscoverer.Tasks;
using DraveVo.In.Spectronaut;
using DraveVo.In.Spectronaut.Tasks;
using DraveVo.Out.Excel.Tasks;
using DraveVo.QualityControlImageProvider.Tasks;

namespace DraveVo.Processor
{
  public class ProcessorFactory
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(Program));

    public static ProcessPipeline CreateProcessPipeline(ProcessingConfiguration processingConfiguration, DataProvider additionalDataProvider)
    {
      // A null configuration and a null primary source both raise the same ArgumentNullException,
      // named for the configuration.
      if (processingConfiguration == null || processingConfiguration.PrimaryDataSource == null) {
        throw new ArgumentNullException(nameof(processingConfiguration));
      }

      List<DraveVoTask> tasks;

      if (processingConfiguration.PrimaryDataSource is ProteomeDiscovererDataSource) {
        // The additional data provider is only consulted for this source type. A failed check logs
        // the source name and throws a bare Exception.
        if (!ProteomeDiscovererDataSource.TestIfHaveAllRequiredObjects(additionalDataProvider)) {
          log.Error("Some required objects missing for the selected processing pipeline " + processingConfiguration.PrimaryDataSource.Name);
          throw new Exception();
        }

        var subsetMap = additionalDataProvider.GetData<SubsetMap>();

        // QualityControlCleanupTask is placed after ExcelExportTask, so it runs only after the
        // export.
        tasks = new List<DraveVoTask> {
          new PdReadResultTask(subsetMap),
          new PdProcessProteinsTask(),
          new PdProcessPeptidesTask(),
          new PdProcessPSMsTask(),
          new QualityControlTask(subsetMap),
          new PdAnalysisSummaryTask(),
          new ExcelExportTask(),
          new QualityControlCleanupTask()
        };
      }
      else if (processingConfiguration.PrimaryDataSource is SpectronautDataSource) {
        tasks = new List<DraveVoTask> {
          new SpectronautReadResultIntoMsReportInputTask(),
          new MsReportSpectronautPostProcessorTask(),
          new MsReportReadResultTask(),
          new ExcelExportTask()
        };
      }
      else if (processingConfiguration.PrimaryDataSource is MsReportDataSource) {
        tasks = new List<DraveVoTask> {
          new MsReportReadResultTask(),
          new ExcelExportTask() 
        };
      }
      else {
        // An unsupported source gives an empty task list rather than an exception. Execute on that
        // pipeline logs "All tasks finished" and returns true unless cancellation was requested.
        log.Error("Unsupported data source.");
        tasks = new List<DraveVoTask>();
      }

      return new ProcessPipeline(processingConfiguration, tasks);
    }
  }
}

/*
 * Runs a fixed list of tasks in list order against one shared data provider and reports whether
 * the run succeeded. The provider is seeded with the processing configuration and then passed to
 * every task. The configuration's cancellation token is checked before each task, and an exception
 * from any task ends the run with false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using log4net;
using DraveVo.Core;
using DraveVo.Core.Configuration;
using DraveVo.Core.Tasks;
using DraveVo.Core.Utils;
using DraveVo.Data.Providers;

namespace DraveVo.Processor
{
  public class ProcessPipeline
  {
    private readonly ILog log = LogManager.GetLogger(typeof(Program));

    private readonly ProcessingConfiguration processingConfiguration;
    private readonly List<DraveVoTask> tasks;

    public ProcessPipeline(ProcessingConfiguration processingConfiguration, List<DraveVoTask> draveVoTasks)
    {
      this.processingConfiguration = processingConfiguration;
      tasks = draveVoTasks;
    }

    public async Task<bool> Execute()
    {
      var dataProvider = new DataProvider();
      dataProvider.Add(processingConfiguration, null, "configuration");
      var stopwatch = Stopwatch.StartNew();
      try {
        foreach (var task in tasks) {
          // Once cancellation is requested, the loop keeps going but skips each remaining task.
          if (!processingConfiguration.Token.IsCancellationRequested) {
            await task.Process(dataProvider, processingConfiguration.Token);
          }
        }
        // A cancelled run returns false and skips the timing log, even when every task had already
        // finished.
        if (processingConfiguration.Token.IsCancellationRequested) {
          return false;
        }

        stopwatch.Stop();

        log.Info("All tasks finished (time: " + TextHelper.Format(stopwatch.Elapsed) + ").");
      }
      catch (Exception ex) {
        stopwatch.Stop();
        log.Error(ex);
        return false;
      }
      return true;
    }

  }
}

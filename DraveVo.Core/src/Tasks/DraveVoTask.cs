/*
 * Base class for tasks started through Process(dataProvider, token). That method stores both
 * values for the subclass and then awaits the subclass's Process(). If the token is already
 * cancelled, it returns before any work is done.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using DraveVo.Data.Providers;

namespace DraveVo.Core.Tasks
{
    /// <summary>
    /// Task responsible for a single core process
    /// </summary>
    public abstract class DraveVoTask
    {
        protected ILog Log { get; }
        protected DataProvider DataProvider { get; private set; }
        protected CancellationToken CancellationToken { get; private set; }
        /// <summary>
        /// Reflects only the token: it is true before Process is called and stays true after the
        /// work ends, unless cancellation is requested.
        /// </summary>
        public bool IsRunning => !CancellationToken.IsCancellationRequested;

        public DraveVoTask()
        {
            Log = LogManager.GetLogger(GetType());
        }

        public async Task Process(DataProvider dataProvider, CancellationToken cancellationToken)
        {
            DataProvider = dataProvider;
            CancellationToken = cancellationToken;

            if (CancellationToken.IsCancellationRequested)
            {
                return;
            }

            await Process();
        }

        protected abstract Task Process();
    }
}

using System;
using log4net.Appender;
using log4net.Core;

namespace DraveVo.Core.Logging
{
    /// <summary>
    /// Hands every logging event to whoever listens, e.g. a log panel.
    /// </summary>
    public class CallbackAppender : AppenderSkeleton
    {
        public event Action<LoggingEvent> IncomingLogEvent;

        protected override void Append(LoggingEvent loggingEvent)
        {
            IncomingLogEvent?.Invoke(loggingEvent);
        }
    }
}

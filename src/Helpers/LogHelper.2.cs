using EPiServer.Logging;
using EPiServer.ServiceLocation;
using System;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    /// <summary>
    /// Wraps one shared logger and formats exception details into the logged message.
    /// </summary>
    internal static class LogHelper
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        public static void Debug(string message) => Logger.Debug(message);

        public static void Information(string message) => Logger.Information(message);

        public static void Error(string message, Exception e = null)
        {
            // The exception text is appended directly after the message, so the tags mark where
            // each part begins.
            string errorLog = $"[Error Message] : {message}";
            if (e != null)
            {
                errorLog += $@"[Exception Message]: {e.Message}
                    [Stack]: {e.StackTrace}";
            }
            Logger.Error(errorLog);
        }

        public static void Error(Exception e)
        {
            // A null exception logs nothing at all.
            if (e != null)
            {
                string errorLog = $@"[Exception Message]: {e.Message}
                    [Stack]: {e.StackTrace}";

                Logger.Error(errorLog);
            }
        }

        public static void Warning(string message) => Logger.Warning(message);
    }
}

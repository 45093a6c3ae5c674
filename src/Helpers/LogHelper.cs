/*
 * Static front over the platform logger. Debug, Information and Warning pass messages straight
 * through, while both Error overloads fold an exception's message and stack trace into one entry.
 */
using EPiServer.Logging;
using System;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    internal static class LogHelper
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }

        public static void Information(string message)
        {
            Logger.Information(message);
        }

        /// <summary>
        /// The exception text is appended right after the message with no separator. A null
        /// exception logs the prefixed message alone.
        /// </summary>
        public static void Error(string message, Exception e = null)
        {
            var completeMessage = $"[Error Message] : {message}";

            if (e != null)
            {
                completeMessage +=
                $"[Exception Message]: {e.Message}\r\n" +
                $"                    [Stack]: {e.StackTrace}";
            }

            Logger.Error(completeMessage);
        }

        public static void Error(Exception e)
        {
            if (e != null)
            {
                var message = $"[Exception Message]: {e.Message}\r\n" +
                    $"                    [Stack]: {e.StackTrace}";

                Logger.Error(message);
            }
        }

        public static void Warning(string message)
        {
            Logger.Warning(message);
        }
    }
}

using System;

namespace Miralio.Prime.Core.Log
{
    /// <summary>
    /// Writes log lines to the console
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Log a message
        /// </summary>
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Log an exception
        /// </summary>
        public static void Log(Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
}

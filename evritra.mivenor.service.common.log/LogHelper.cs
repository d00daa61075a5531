using System;
using System.IO;

namespace evritra.mivenor.service.common.log
{
    /// <summary>
    /// The program's log: one file a day under the folder "logs" beside the program.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Created eagerly, so every caller shares one instance and one lock.
        /// </summary>
        private static readonly LogHelper instance = new LogHelper();
        private readonly object locker = new object();

        public static LogHelper LogInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Settable, so the folder can be moved; the next write creates it if needed.
        /// </summary>
        public string LogDirectory { get; set; }

        private LogHelper()
        {
            LogDirectory = Path.Combine(AppContext.BaseDirectory, "logs");
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Debug<T>(string message)
        {
            Write("DEBUG", typeof(T).Name + ": " + message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Error<T>(string message)
        {
            Write("ERROR", typeof(T).Name + ": " + message);
        }

        public void Error(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        private void Write(string level, string message)
        {
            DateTime now = DateTime.Now;
            // The timestamp keeps milliseconds, and each line ends with the platform newline so
            // appended lines never run together.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", now, level, message, Environment.NewLine);
            // Writes from all threads in this process go through this lock, so lines are never
            // interleaved.
            lock (locker)
            {
                // IO and access failures are dropped so logging never throws into the caller;
                // other exceptions still propagate.
                try
                {
                    Directory.CreateDirectory(LogDirectory);
                    // The file name uses the same timestamp as the line, so each line lands in the
                    // file of the day it shows.
                    File.AppendAllText(Path.Combine(LogDirectory, now.ToString("yyyyMMdd") + ".log"), line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}

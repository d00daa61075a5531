using System;
using System.Text;

namespace evritra.mivenor.service.common.log
{
    /// <summary>
    /// The log of one business run, kept in memory so that it can be uploaded with the run's
    /// result; ToString gives the whole text.
    /// </summary>
    public class BusinessLog
    {
        private static readonly BusinessLog instance = new BusinessLog();
        private readonly StringBuilder text = new StringBuilder();

        public static BusinessLog Instance
        {
            get { return instance; }
        }

        public void Write(LogLevel level, string useCase, string message)
        {
            Write(level, useCase, message, null);
        }

        public void Write(LogLevel level, string useCase, string message, object data)
        {
            lock (text)
            {
                text.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} [{1}] [{2}] {3}", DateTime.Now, level, useCase, message);
                if (data != null)
                {
                    text.Append(" ").Append(data);
                }
                text.AppendLine();
            }
        }

        public void Clear()
        {
            lock (text)
            {
                text.Clear();
            }
        }

        public override string ToString()
        {
            lock (text)
            {
                return text.ToString();
            }
        }
    }
}

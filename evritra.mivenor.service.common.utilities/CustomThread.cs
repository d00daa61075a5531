using System;
using System.Threading;

namespace evritra.mivenor.service.common.utilities
{
    public class CustomThread
    {
        private static readonly CustomThread instance = new CustomThread();

        public static CustomThread Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts the work on a new background thread and returns that thread.
        /// </summary>
        public Thread RunThread(ThreadStart work)
        {
            Thread thread = new Thread(work) { IsBackground = true };
            thread.Start();
            return thread;
        }

        public void Wait(TimeSpan time)
        {
            Thread.Sleep(time);
        }
    }
}

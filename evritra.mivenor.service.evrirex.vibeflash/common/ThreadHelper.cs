/*
 * Runs each queued Action on its own background thread. A ClientHandle carrying a Guid identifies
 * the task. AddTask only records the task. Start creates and launches its thread. When the task
 * ends, the thread reports a TaskStatus to the callback, marks the task COMPLETED and removes it
 * from the list. Stop aborts running tasks and, in its parameterless form, empties the list.
 * lockList guards the list, and each TaskHandle is locked while it is being started or stopped.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class ThreadHelper
    {
        private object lockList = new object();
        private Object synclock = new Object();
        /// <summary>
        /// Holds tasks that are added but not yet finished or stopped. A task that is never started
        /// stays here until Clear or Stop() empties the list.
        /// </summary>
        private List<TaskHandle> taskHandleList = new List<TaskHandle>();

        public ClientHandle AddTask(Action task)
        {
            return this.AddTask(task, null);
        }

        /// <summary>
        /// callback may be null. The returned handle is the only way to start, stop or observe the
        /// task later.
        /// </summary>
        public ClientHandle AddTask(Action task, Action<TaskStatus> callback)
        {
            TaskHandle item = new TaskHandle {
                task = task,
                clientHandle = new ClientHandle {
                    ID = Guid.NewGuid()
                },
                callback = callback
            };
            lock (this.lockList)
            {
                this.taskHandleList.Add(item);
            }
            return item.clientHandle;
        }

        public void Clear()
        {
            this.Stop();
            lock (this.lockList)
            {
                this.taskHandleList.Clear();
            }
        }
        private TaskHandle GetTaskHandle(ClientHandle clientHandle)
        {
            lock (this.lockList)
            {
                // Lookup compares Guids as strings. It returns null once a task has finished or
                // been stopped, so Start and Stop on that handle then do nothing.
                return this.taskHandleList.FirstOrDefault<TaskHandle>(n => n.clientHandle.ID.ToString().Equals(clientHandle.ID.ToString()));
            }
        }

        public void Start(ClientHandle clientHandle)
        {
            TaskHandle handle = this.GetTaskHandle(clientHandle);
            if (handle != null)
            {
                
                lock (handle)
                {
                    // active is set to true even when the task is already running.
                    handle.clientHandle.active = true;
                    if (handle.taskState == TaskState.PROCESSING)
                    {
                        return;
                    }
                    handle.threadHandle = new Thread(() =>
                    {
                        TaskStatus ts = new TaskStatus();
                        // An exception from the task is reported to the callback as a failure.
                        try
                        {
                            handle.task();
                            ts.Success = true;
                        }
                        catch (Exception ex)
                        {
                            ts.Success = false;
                            ts.exception = ex;
                        }
                        // Read once, as Stop may clear it meanwhile.
                        Action<TaskStatus> callback = handle.callback;
                        // The callback runs on the worker thread before the task is marked
                        // COMPLETED and removed. A Start on the same handle from inside the
                        // callback therefore finds it PROCESSING and returns.
                        if (callback != null)
                        {
                            callback(ts);
                        }
                        handle.taskState = TaskState.COMPLETED;
                        lock (this.lockList)
                        {
                            handle.clientHandle.active = false;
                            this.taskHandleList.Remove(handle);
                        }
                    });
                    // Background threads do not keep the process alive when it exits.
                    handle.threadHandle.IsBackground = true;
                    handle.threadHandle.Priority = ThreadPriority.Normal;
                    // Set before the thread starts, so a second Start finds the task running.
                    handle.taskState = TaskState.PROCESSING;
                    handle.threadHandle.Start();
                }
                
            }
        }

        public void Stop()
        {
            try
            {
                // lockList is held while each handle is locked in Stop(TaskHandle). A worker
                // finishing meanwhile waits on lockList to remove itself, and the list is then
                // cleared anyway. Any exception is swallowed.
                lock (this.lockList)
                {
                    foreach (var j in taskHandleList.Where(n => n.taskState == TaskState.PROCESSING))
                    {
                        Stop(j);
                    }
                    this.taskHandleList.Clear();

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only a running task is stopped and removed. A task not yet started stays in the list and
        /// can still be started.
        /// </summary>
        public void Stop(ClientHandle clientHandle)
        {
            TaskHandle handle = this.GetTaskHandle(clientHandle);
            if ((handle != null) && (handle.taskState == TaskState.PROCESSING))
            {
                this.Stop(handle);
                lock (this.lockList)
                {
                    this.taskHandleList.Remove(handle);
                }
            }
        }


        private void Stop(TaskHandle handle)
        {
            lock (handle)
            {
                bool doing = true;
                while (doing)
                {
                    try
                    {
                        // Clearing the callback first means a worker that has not yet read it
                        // skips the report. This also holds when the runtime cannot abort the
                        // thread.
                        handle.callback = null;
                        // Retries every 10 ms until Abort no longer throws.
                        handle.threadHandle.Abort();
                        handle.taskState = TaskState.ABORTED;
                        doing = false; // 如果没有抛出异常, exit the loop
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // This runtime cannot abort a thread: the task runs on, without its
                        // callback.
                        doing = false;
                    }
                    catch (Exception ex)
                    {
                        Thread.Sleep(10);
                    }
                }
                // active is cleared whether or not the abort succeeded.
                handle.clientHandle.active = false;
            }
        }
        /// <summary>
        /// NOTSTART is the default value, so a new TaskHandle starts in that state.
        /// </summary>
        private enum TaskState
        {
            NOTSTART,
            PROCESSING,
            COMPLETED,
            ABORTED
        }

        private class TaskHandle
        {
            public ClientHandle clientHandle;
            public Action<TaskStatus> callback;
            public Action task;
            public Thread threadHandle;
            public TaskState taskState;
        }
    }

    /// <summary>
    /// ID is the lookup key. ThreadHelper sets active from Start until the task finishes or is
    /// stopped.
    /// </summary>
    public class ClientHandle
    {
        public Guid ID;
        public bool active =false;
    }

    public class TaskStatus
    {
        /// <summary>
        /// Starts as true, so only a thrown exception turns it false, and exception is then set.
        /// </summary>
        public bool Success = true;
        public Exception exception;
    }
}

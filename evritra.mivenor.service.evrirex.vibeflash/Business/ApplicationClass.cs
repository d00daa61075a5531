/*
 * Holds process-wide flashing state: a lazily created singleton exposes one shared FlashOperate,
 * and a static Flashing flag copies every change into StaticHelper.IsExecuteWork.
 */
using evritra.mivenor.service.evrirex.vibeflash.common;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class ApplicationClass
    {
        private static volatile ApplicationClass _instance = null;
        private static readonly object lockHelper = new object();
        private ApplicationClass() { }

        /// <summary>
        /// Double-checked locking: the volatile field lets the first, unlocked check skip the lock
        /// once an instance exists, and the second check under the lock stops two threads from each
        /// constructing one.
        /// </summary>
        public static ApplicationClass Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new ApplicationClass();
                        }
                    }
                }
                return _instance;
            }
        }
        private FlashOperate m_FlashOperateCommand;
        public FlashOperate FlashOperateCommand
        {
            get
            {
                if (m_FlashOperateCommand == null)
                {
                    // Created on the first read and reused after that; this check takes no lock.
                    m_FlashOperateCommand = new FlashOperate();
                }
                return m_FlashOperateCommand;
            }
        }

        static bool _flashing = false;
        public static bool Flashing
        {
            get
            {
                return _flashing;
            }
            set
            {
                _flashing = value;
                StaticHelper.IsExecuteWork = value;
            }
        }

    }
}

/*
 * Holds one process-wide IHost in a static field that any code can set or read; it stays null
 * until some code assigns it.
 */
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    public  class HostHelper
    {
        private static IHost m_instance;

        public static IHost Instance
        {
            get
            {
                return m_instance;
            }
            set
            {
                m_instance = value;
            }
        }
    }
}

// Stand-in for the native crash reporter (the reaper DLL) that the Update plug-in starts with its
// window: it loads nothing and reports nothing.
using System;

namespace evritra.mivenor.service.evrirex.vibeflash.Business
{
    public class Avatar
    {
        private static readonly Avatar instance = new Avatar();

        public static Avatar Instance
        {
            get { return instance; }
        }

        public void InitializeAvatarEx(IntPtr windowHandle, string dllPath, char[] logFolder, char[] configFile, char[] baseFolder)
        {
        }

        public void DisposeEx()
        {
        }
    }
}

/*
 * Exposes the adb runner as a remotable IAdbService; Execute wraps a raw command in an AdbCommand
 * with the default timeout.
 */
using System;
using evritra.mivenor.service.framework.services.Adb;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    public class AdbExecute : MarshalByRefObject, IAdbService
    {
        public string Execute(string cmd)
        {
            return AdbCmdRunner.ExecuteAdbCommand(new AdbCommand(cmd), true);
        }

        public void StartServer()
        {
            AdbCmdRunner.StartServer();
        }

        public void KillServer()
        {
            AdbCmdRunner.KillServer();
        }

        /// <summary>
        /// Returning null gives this remoted object an infinite lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            //keep live unlitmited
            return null;
        }
    }
}

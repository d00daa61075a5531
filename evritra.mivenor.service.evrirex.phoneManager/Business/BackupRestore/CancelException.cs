/*
 * Signals a cancelled backup or restore, which Progress reports as Cancel, not Failed.
 */
using System;

namespace evritra.mivenor.service.evrirex.phoneManager.Business.BackupRestore
{
    public class CancelException : BackupRestoreException
    {
        public CancelException(string message) : base(message) { }
        public CancelException(string message, Exception innerException) : base(message, innerException) { }
    }
}

using System;

namespace evritra.mivenor.service.evrirex.phoneManager.Business.BackupRestore
{
    /// <summary>
    /// Derives from BackupRestoreException so any catch of the base type also catches cancellation.
    /// </summary>
    public class CacnelException : BackupRestoreException
    {
        public CacnelException(string message) : base(message) { }
        public CacnelException(string message, Exception innerException) : base(message, innerException) { }
    }
}

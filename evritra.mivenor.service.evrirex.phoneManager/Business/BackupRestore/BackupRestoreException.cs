using System;

namespace evritra.mivenor.service.evrirex.phoneManager.Business.BackupRestore
{
    /// <summary>
    /// A backup or restore that could not go on.
    /// </summary>
    public class BackupRestoreException : Exception
    {
        public BackupRestoreException(string message) : base(message) { }
        public BackupRestoreException(string message, Exception innerException) : base(message, innerException) { }
    }
}

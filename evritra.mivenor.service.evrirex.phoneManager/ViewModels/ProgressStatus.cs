/*
 * States that Progress reports through its callback: Normal before a job starts, then Success,
 * Cancel or Failed when it ends.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Resources;
using evritra.mivenor.service.evrirex.phoneManager.Business;
using evritra.mivenor.service.evrirex.phoneManager.Business.BackupRestore;
using evritra.mivenor.service.evrirex.hostproxy;
using evritra.mivenor.service.evrirex.phoneManager.Common;

namespace evritra.mivenor.service.evrirex.phoneManager.ViewModels
{
    public enum ProgressStatus
    {
        Normal,
        Failed,
        Cancel,
        Success
    }
}

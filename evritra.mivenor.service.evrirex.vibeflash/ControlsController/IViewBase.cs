/*
 * Contract for a disposable view identified by a string id, carrying arbitrary content and
 * exposing activate, reset and business-execution calls.
 */
using evritra.mivenor.service.evrirex.vibeflash.Device;
using System;

namespace evritra.mivenor.service.evrirex.vibeflash.ControlsController
{
    public interface IViewBase : IDisposable
    {
        string StrViewId
        {
            get;
            set;
        }

        object TagContent { get; set; }

        void Active();
        void Reset();
        void ExecuteBusiness();
    }
}

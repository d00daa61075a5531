/*
 * Declares an empty abstract workflow step derived from StepBase; a concrete subclass must supply
 * Run and inherits the base load, output and cancel behaviour unchanged.
 */
using GoogleAnalytics;
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.common.utilities;
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;
using evritra.mivenor.service.evrirex.vibeflash.Adb;
using evritra.mivenor.service.evrirex.vibeflash.Business;
using evritra.mivenor.service.evrirex.vibeflash.common;
using evritra.mivenor.service.common.webservices;
namespace evritra.mivenor.service.evrirex.vibeflash
{
    public abstract class DeviceStorageCheck : StepBase
    {
    }
}

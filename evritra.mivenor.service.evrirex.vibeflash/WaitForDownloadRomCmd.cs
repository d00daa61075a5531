/*
 * Declares an empty abstract step; subclasses inherit StepBase behaviour and supply Run.
 */
using evritra.mivenor.service.framework.services;
using evritra.mivenor.service.framework.services.Download;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public abstract class WaitForDownloadRomCmd : StepBase
    {
    }
}

/*
 * A test step that blocks the thread for the configured milliseconds and then always records
 * Passed.
 */
using System.Threading;
using System.Xml.Serialization;

using evritra.mivenor.service.common.log;
using evritra.mivenor.service.framework.services;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class Sleep : BaseStep
    {
        public override void Run()
        {
            Thread.Sleep(Info.Args.Milliseconds);
            Log.AddResult(Name, Result.Passed);
        }
    }

}


/*
 * Holds one recipe step's name, step identifier and dynamic arguments, which Load copies from a
 * parsed step object.
 */
namespace evritra.mivenor.service.framework.smartdevice
{
    public class StepInfo
    {
        string TAG => GetType().FullName;

        public string Name { get; private set; }

        public string Step { get; private set; }

        public dynamic Args { get; private set; }

        public void Load(dynamic stepContent)
        {
            Name = stepContent.Name;
            Step = stepContent.Step;
            Args = stepContent.Args;
        }
    }
}

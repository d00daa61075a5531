// Stand-in for the SharpAdbClient library (not served by the package registry): only the members
// this program calls.
namespace SharpAdbClient
{
    /// <summary>
    /// A device as adb lists it.
    /// </summary>
    public class DeviceData
    {
        public string Serial { get; set; }
    }
}

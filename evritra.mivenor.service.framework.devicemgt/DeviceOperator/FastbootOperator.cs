namespace evritra.mivenor.service.framework.devicemgt.DeviceOperator
{
    /// <summary>
    /// Phones in fastboot; the scan holds one, and the recipes reach such phones through their
    /// flash tool.
    /// </summary>
    public class FastbootOperator
    {
    }
}

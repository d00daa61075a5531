/*
 * Status codes numbered from one: Charging is 2, UnknowBatteryValue is 5.
 */
namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    public enum BatteryStatus
    {
		UnknownBatteryStatus = 1,
		Charging,
		NotCharging,
		Full,
		UnknowBatteryValue
    }
}

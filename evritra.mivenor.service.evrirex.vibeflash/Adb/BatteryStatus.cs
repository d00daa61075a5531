/*
 * Battery charge states numbered from 1 to 5, so zero matches no member.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public enum BatteryStatus
    {
        UnknownBatteryStatus = 1,
        Charging = 2,
        NotCharging = 3,
        Full = 4,
        UnknowBatteryValue = 5
    }
}

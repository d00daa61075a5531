/*
 * Battery health codes numbered from 1 to 8, with separate unknown-state and unknown-value
 * entries.
 */
namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public enum BatteryHealthyStatus
    {
        UnknowHealthState = 1,
        Good = 2,
        OverHeat = 3,
        Dead = 4,
        OverVoltage = 5,
        UnknownFailure = 6,
        ColdBattery = 7,
        UnknownHealthValue = 8
    }

}

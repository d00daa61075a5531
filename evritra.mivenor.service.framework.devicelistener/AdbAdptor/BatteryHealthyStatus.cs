/*
 * Health codes numbered from one: Good is 2, UnknownHealthValue is 8.
 */
namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    public enum BatteryHealthyStatus
    {
		UnknowHealthState = 1,
		Good,
		OverHeat,
		Dead,
		OverVoltage,
		UnknownFailure,
		ColdBattery,
		UnknownHealthValue
    }
}

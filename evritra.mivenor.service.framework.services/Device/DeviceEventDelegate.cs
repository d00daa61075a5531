/*
 * Three handler signatures, each taking one DeviceEventArgs, for status-change, add and remove
 * notifications.
 */
namespace evritra.mivenor.service.framework.services.Device {
	public delegate void EventDeviceStatusChanged(DeviceEventArgs device);

	public delegate void EventDeviceAdd(DeviceEventArgs device);

	public delegate void EventDeviceRemove(DeviceEventArgs device);
}

/*
 * Forwards status, add and remove calls to local subscribers. Returning null from
 * InitializeLifetimeService gives an unlimited remoting lease, so remote callers keep reaching it.
 */
namespace evritra.mivenor.service.framework.services.Device {
	public class DeviceEventWrapper : System.MarshalByRefObject {
		public override object InitializeLifetimeService() {
			return null;
		}
		public event EventDeviceStatusChanged OnLocalDeviceStatusChanged;

		/// <summary>
		/// With no subscriber the call does nothing, and any handler exception reaches the caller.
		/// </summary>
		public void DeviceStatusChanged(DeviceEventArgs e) {
			if(OnLocalDeviceStatusChanged != null) {
				OnLocalDeviceStatusChanged(e);
			}
		}

		public event EventDeviceAdd OnLocalDeviceAdd;

		public void DeviceAdd(DeviceEventArgs e) {
			if(OnLocalDeviceAdd != null) {
				OnLocalDeviceAdd(e);
			}
		}

		public event EventDeviceRemove OnLocalDeviceRemove;

		public void DeviceRemove(DeviceEventArgs e) {
			if(OnLocalDeviceRemove != null) {
				OnLocalDeviceRemove(e);
			}
		}
	}
}

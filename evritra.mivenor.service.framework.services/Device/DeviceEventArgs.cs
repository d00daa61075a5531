/*
 * Holds a device status and an optional data object as a serializable event payload. Both values
 * are set only through the constructors.
 */
using System;

namespace evritra.mivenor.service.framework.services.Device {
	[Serializable]
	public class DeviceEventArgs : EventArgs {
		private DeviceStatus m_status;
		public DeviceStatus Status {
			get {return m_status;}
		}
		private object m_data;
		public object Data {
			get { return m_data; }
		}
		/// <summary>
		/// Data stays null with this constructor.
		/// </summary>
		public DeviceEventArgs(DeviceStatus status) {
			this.m_status = status;
		}
		public DeviceEventArgs(DeviceStatus status, object data) {
			this.m_status = status;
			this.m_data = data;
		}
	}
}

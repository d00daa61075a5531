using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace evritra.mivenor.service.framework.services.Device {
	/// <summary>
	/// Device change listener.
	/// </summary>
	public abstract class AbstractDeviceWatcher : MarshalByRefObject {
		/// <summary>
		/// Returning null gives this remoting object an infinite lease, so a proxy in another
		/// application domain never finds it collected while watching.
		/// </summary>
		public override object InitializeLifetimeService() {
			return null;
		}
		/// <summary>
		/// Raise device status changed event.
		/// </summary>
		public event EventDeviceStatusChanged OnDeviceStatusChanged;

		public event EventDeviceAdd OnDeviceAdd;

		public event EventDeviceRemove OnDeviceRemove;

		/// <summary>
		/// Leverage start listen device change event.
		/// </summary>
		/// <param name="args">client condition,typically is not null</param>
		public abstract void Initialize(object args);

		/// <summary>
		/// Start listen.
		/// </summary>
		public abstract void Start();

		/// <summary>
		/// Stop listen.
		/// </summary>
		public abstract void Stop();

		/// <summary>
		/// Get exist device info.
		/// </summary>
		/// <param name="initializeFinish">target device finish init</param>
		/// <returns>device info</returns>
		public abstract object GetExistsDevice(ref bool initializeFinish);

		/// <summary>
		/// Kill the process by the name passed in
		/// </summary>
		/// <param name="processName">name of a process such as adb.exe</param>
		[SuppressMessage("Microsoft.Usage", "CA2202:Ensure Dispose is called exactly once on objects that are passed to constructors", Justification = "No any side effects")]
		protected void KillAdbProcess(string processName) {
			// Every process with this name is killed; an empty array means nothing to do.
			Process[] process = Process.GetProcessesByName(processName);
			if(process == null) return;
			foreach(Process p in process) {
				try {
					// A process may exit or refuse between listing and killing; that failure is
					// ignored and the loop goes on.
					p.Kill();
				} catch {
				}
			}
		}

		/// <summary>
		/// Fire device changed.
		/// </summary>
		/// <param name="e">device args</param>
		protected void FireDeviceStatusChanged(DeviceEventArgs e) {
			if(OnDeviceStatusChanged == null) return;
			// Each handler is called separately so one listener that throws, or a dead remote one,
			// does not stop the rest from being told.
			foreach(EventDeviceStatusChanged handler in OnDeviceStatusChanged.GetInvocationList()) {
				try {
					handler(e);
				} catch(Exception) {
				}
			}
		}

		protected void FireDeviceAdd(DeviceEventArgs e) {
			// Same per-handler isolation as status changes; a failing listener is skipped
			// silently.
			if(OnDeviceAdd == null) return;
			foreach(EventDeviceAdd handler in OnDeviceAdd.GetInvocationList()) {
				try {
					handler(e);
				} catch(Exception) {
				}
			}
		}

		protected void FireDeviceRemove(DeviceEventArgs e) {
			if(OnDeviceRemove == null) return;
			foreach(EventDeviceRemove handler in OnDeviceRemove.GetInvocationList()) {
				try {
					handler(e);
				} catch(Exception) {
				}
			}
		}
	}
}

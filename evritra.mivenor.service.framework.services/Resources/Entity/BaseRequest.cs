/*
 * Remoting base type whose null lease keeps instances alive indefinitely.
 */
using System;

namespace evritra.mivenor.service.framework.services.Resources.Entity {
	public class BaseRequest : MarshalByRefObject {
		public override object InitializeLifetimeService() {
			return null;
		}
	}
}

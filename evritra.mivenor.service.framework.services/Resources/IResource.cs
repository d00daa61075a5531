namespace evritra.mivenor.service.framework.services.Resources {
	/// <summary>
	/// Load all resources
	/// </summary>
	public interface IResource {
		/// <summary>
		/// Load resource
		/// </summary>
		void Get();
	}
}

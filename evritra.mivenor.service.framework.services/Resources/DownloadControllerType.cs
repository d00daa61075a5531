namespace evritra.mivenor.service.framework.services.Resources {
	/// <summary>
	/// Download controller type.
	/// </summary>
	public enum DownloadControllerType {
		/// <summary>
		/// The main queue controller.
		/// </summary>
		GENERAL,
		/// <summary>
		/// The condition queue controller.
		/// </summary>
		CONDITION,
		/// <summary>
		/// The immediately queue controller.
		/// </summary>
		IMMEDIATELY 
	}
}

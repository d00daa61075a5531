namespace evritra.mivenor.service.framework.services.Resources {
	/// <summary>
	/// Download Service API
	/// </summary>  
    public interface IDownloadService {
		/// <summary>
		/// start download.
		/// </summary>
		void Start();
		/// <summary>
		/// pause this download.
		/// </summary>
		void Pause();
		/// <summary>
		/// pause one download.
		/// </summary>
		/// <param name="data"></param>
		void Pause(object data);
		/// <summary>
		/// delete this download task.
		/// </summary>
		void Delete();
	}
}

namespace evritra.mivenor.service.framework.services.Resources {
	/// <summary>
	/// Download status.
	/// </summary>
	public enum ResourceStatus {
		///<summary>
		/// Resource local is not exists
		///</summary>
		LOCAL_NOT_EXISTS = WAITTING,
		/// <summary>
		/// Waitting download.
		/// </summary>
		WAITTING = 0,
		/// <summary>
		/// In the download process.
		/// </summary>
		DOWNLOADING = 1,
		/// <summary>
		/// 暂停
		/// </summary>
		PAUSE = 2,
		/// <summary>
		/// 下载失败
		/// </summary>
		FAILED = 3,
		/// <summary>
		/// 下载成功
		/// </summary>
		SUCCESS = 4,
		/// <summary>
		/// MD5验证失败
		/// </summary>
		MD5CHECKFAILED = 5,
		/// <summary>
		/// 获取文件真实大小失败
		/// </summary>
		GETFILESIZEFAILED = 6,
		/// <summary>
		/// 磁盘空间不够
		/// </summary>
		UNENOUGHDISKSPACE = 7,
		/// <summary>
		/// 创建目录失败
		/// </summary>
		CREATEDIRECTORYFAILED = 8,
		/// <summary>
		/// 文件不存在
		/// </summary>
		DOWNLOADFILENOTFOUND = 9,
		/// <summary>
		/// 错误
		/// </summary>
		UNDEFINEERROR =10,
		/// <summary>
		/// 网络连接失败
		/// </summary>
		NETWORKCONNECTIONERROR=11,
		/// <summary>
		/// 文件重命名失败
		/// </summary>
		FILERENAMEFAILED=12
	}
}

using System;

namespace Shared.WebApi.Offline.Assets
{
	/// <summary>
	/// One set of offline files the user can choose to download, with its size and when it was
	/// last downloaded.
	/// </summary>
	public class OfflineAssetSet
	{
		public string Description { get; set; }
		public long FileSize { get; set; }
		public DateTime? LastDownload { get; set; }

		public string FileSizeString
		{
			get
			{
				if (FileSize >= 1024 * 1024) return (FileSize / (1024.0 * 1024.0)).ToString("0.0") + " MB";
				if (FileSize >= 1024) return (FileSize / 1024.0).ToString("0.0") + " KB";
				return FileSize + " bytes";
			}
		}

		public string LastDownloadString
		{
			get { return LastDownload.HasValue ? LastDownload.Value.ToString("MM/dd/yy hh:mm tt") : "never"; }
		}
	}
}

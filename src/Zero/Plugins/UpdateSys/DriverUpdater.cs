/*
 * Coroutine that downloads one file from the update URL and writes it under the persistent Res
 * folder. Only after a successful write does it record the server version as local. A failure at
 * either step calls onFailed, and a write failure is also reported with code 526 when
 * simLogRespond is set.
 */
using System;
using System.Collections;
using Zero.Plugins.Common;
using Zero.Plugins.Utils;

namespace Zero.Plugins.UpdateSys
{
	public static class DriverUpdater
	{
		public static LogRespondData.SimLogRespond simLogRespond;

		//下载服务器上的文件、写入持久化目录并记下版本
		public static IEnumerator UpdateFile(string filePath, Action<byte[]> onUpdated, Action onFailed, Action<float> onProgress = null)
		{
			string url = DriverConfig.urlList.updateUrl + "/" + filePath;
			string localFilePath = FileUtils.resRoot + "/" + filePath;
			return SimpleDownloader.DownloadURFile(url, onProgress, (downOK, www) =>
			{
				if (!downOK)
				{
					onFailed();
				}
				else if (!FileUtils.CreateBinFile(localFilePath, www.bytes))
				{
					if (simLogRespond != null)
					{
						simLogRespond(LogRespondData.RES_WRITE_FAILED, string.Format("url={0} localFilePath={1}", url, localFilePath));
					}
					onFailed();
				}
				else
				{
					// Throws KeyNotFoundException when filePath is not in the server list.
					DriverVersionMgr.Instance.SetLocalVersionToServer(filePath);
					onUpdated(www.bytes);
				}
			});
		}
	}
}

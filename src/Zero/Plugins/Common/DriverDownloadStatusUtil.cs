/*
 * Counts consecutive download failures for one download type at a time and chooses between a
 * silent retry and a retry/exit prompt. SetDownloadConfigData must run first, and it also resets
 * the count. Each failure is logged and reported to ApmSystem, with the retry code while retries
 * remain and the failed code after that.
 */
using UnityEngine;
using Zero.Plugins.Base;

namespace Zero.Plugins.Common
{
	public static class DriverDownloadStatusUtil
	{
		public class DownLoadTypeData
		{
			public int retryTimes;
			public int retryCode;
			public int failedCode;
			public string i18nKey;
			public string logFormat;

			public DownLoadTypeData(int retryTimes, int retryCode, int failedCode, string i18nKey, string logFormat)
			{
				this.retryTimes = retryTimes;
				this.retryCode = retryCode;
				this.failedCode = failedCode;
				this.i18nKey = i18nKey;
				this.logFormat = logFormat;
			}
		}

		private static DownLoadTypeData _downloadTypeData;
		private static int _failedTimes;

		public static void SetDownloadConfigData(DownLoadTypeData data)
		{
			_downloadTypeData = data;
			_failedTimes = 0;
		}

		public static void OnDownLoadSuccess()
		{
			_failedTimes = 0;
		}

		//失败次数在 retryTimes 之内时自动重试，之后弹出重试/退出提示
		public static void OnDownLoadFailed(BaseNativeProxy.showConfirmCallback onRetry, WWW www, string filePath = null)
		{
			// logFormat takes {0} url and {1} error for a web failure, and only {0} path
			// otherwise.
			string msg = www != null
				? string.Format(_downloadTypeData.logFormat, www.url, www.error)
				: string.Format(_downloadTypeData.logFormat, filePath);
			// Example: with retryTimes 2, the first and second failures retry silently and the
			// third prompts. OnDownLoadSuccess sets the count back to zero.
			bool isRetry = ++_failedTimes <= _downloadTypeData.retryTimes;
			BaseLogger.Error("{0}", msg);
			ApmSystem.Send(isRetry ? _downloadTypeData.retryCode : _downloadTypeData.failedCode, msg);
			if (isRetry)
			{
				onRetry();
				return;
			}
			BaseNativeProxy.Instance.showConfirm(
				DriverTPHelper.I18NGetContent("Prompt"),
				string.Format("{0}({1})", DriverTPHelper.I18NGetContent(_downloadTypeData.i18nKey), _downloadTypeData.failedCode),
				DriverTPHelper.I18NGetContent("Retry"),
				DriverTPHelper.I18NGetContent("Exit"),
				onRetry,
				BaseNativeProxy.Instance.exit);
		}
	}
}

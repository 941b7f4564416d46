/*
 * Coroutine that starts a WWW request and reports progress once per frame until the request is
 * done. It then calls onFinished with whether the error text is empty.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zero.Plugins.Utils
{
	public static class SimpleDownloader
	{
		public static IEnumerator DownloadURFile(string url, Action<float> onProgress, Action<bool, WWW> onFinished)
		{
			WWW www = new WWW(url);
			while (!www.isDone)
			{
				if (onProgress != null)
				{
					onProgress(www.progress);
				}
				yield return null;
			}
			onFinished(string.IsNullOrEmpty(www.error), www);
		}
	}
}

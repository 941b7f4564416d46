/*
 * Loads a file by relative path. It prefers the persistent Res copy when isCheckPersistent is set
 * and that copy exists, then a Resources asset, then StreamingAssets. The callback receives a
 * Unity object from Resources, a byte array, or null on a failed read. Callers therefore go
 * through GetBytes, which gives null for anything that is not a byte array.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
	public static class SimpleLoader
	{
		public delegate void OnLoadFinished(object obj);

		//读取文件的字节，失败时回调 null
		public static IEnumerator LoadBytes(string filePath, OnLoadFinished onLoadFinished, Action<float> onProgress, bool isCheckPersistent)
		{
			string realFilePath = GetFilePath(filePath, isCheckPersistent);
			return SimpleDownloader.DownloadURFile("file://" + realFilePath, onProgress, (isOK, www) =>
			{
				if (!isOK)
				{
					BaseLogger.Error("文件读取失败，filePath：{0}，错误信息：{1}", realFilePath, www.error);
				}
				onLoadFinished(isOK ? www.bytes : null);
			});
		}

		//不用持久化目录中的文件时，先从Resources中加载
		public static IEnumerator Load(string filePath, OnLoadFinished onLoadFinished, Action<float> onProgress, bool isCheckPersistent)
		{
			// Resources paths drop the extension, so I18N_x.txt is looked up as I18N_x.
			UnityEngine.Object asset = IsPersistent(filePath, isCheckPersistent) ? null : Resources.Load(Path.ChangeExtension(filePath, null));
			if (asset != null)
			{
				onLoadFinished(asset);
			}
			else
			{
				yield return LoadBytes(filePath, onLoadFinished, onProgress, isCheckPersistent);
			}
		}

		public static byte[] GetBytes(object obj)
		{
			return obj as byte[];
		}

		//持久化目录中有此文件时用它，否则用StreamingAssets中的
		public static string GetFilePath(string filePath, bool isCheckPersistent)
		{
			return (IsPersistent(filePath, isCheckPersistent) ? FileUtils.resRoot : Application.streamingAssetsPath) + "/" + filePath;
		}

		private static bool IsPersistent(string filePath, bool isCheckPersistent)
		{
			// With isCheckPersistent false, the persistent copy is never used, even when it
			// exists.
			return isCheckPersistent && FileUtils.IsFileExists(FileUtils.resRoot + "/" + filePath);
		}
	}
}

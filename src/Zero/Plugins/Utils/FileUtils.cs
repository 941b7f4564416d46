/*
 * File helpers rooted at persistentDataPath, with the updater's files under its Res subfolder. The
 * delete helpers do nothing when the target is absent. ClearDir and CreateBinFile turn exceptions
 * into a false result, and CreateBinFile also logs the path and message.
 */
using System;
using System.IO;
using UnityEngine;
using Zero.Plugins.Base;

namespace Zero.Plugins.Utils
{
	public static class FileUtils
	{
		public static string root
		{
			get { return Application.persistentDataPath; }
		}

		public static string resRoot
		{
			get { return root + "/Res"; }
		}

		public static void DeleteDir(string path, bool recursive)
		{
			if (Directory.Exists(path))
			{
				Directory.Delete(path, recursive);
			}
		}

		public static void DeleteFile(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		public static bool IsFileExists(string path)
		{
			return File.Exists(path);
		}

		public static bool ClearDir(string path)
		{
			try
			{
				DeleteDir(path, true);
				Directory.CreateDirectory(path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool CreateBinFile(string path, byte[] content)
		{
			try
			{
				// Creating the parent first lets a write into a new subfolder such as mmo/
				// succeed.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// If path is an existing directory, this throws, and false is returned.
				File.WriteAllBytes(path, content);
				return true;
			}
			catch (Exception e)
			{
				BaseLogger.Error("写入文件失败，filePath：{0}，错误信息：{1}", path, e.Message);
				return false;
			}
		}
	}
}

/*
 * Compares the installed version list with the server list to choose downloads, and rewrites the
 * installed list each time a file is brought up to date. Init must run first; it reads both lists
 * from the theme-park folder under the persistent Res root, and a missing file gives an empty
 * list. Both dictionaries are keyed by file path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Zero.Plugins.Common;
using Zero.Plugins.Utils;

namespace Zero.Plugins.UpdateSys
{
	public class DriverVersionMgr
	{
		public static DriverVersionMgr Instance = new DriverVersionMgr();

		private Dictionary<string, DriverVersionEntry> _localEntries;
		private Dictionary<string, DriverVersionEntry> _serverEntries;

		private static string localDriverVerFilePath
		{
			get { return FileUtils.resRoot + "/" + DriverTPHelper.GetTPPath(DriverCommPaths.LocalDriverVerFilePath); }
		}

		public void Init()
		{
			_localEntries = ReadEntries(localDriverVerFilePath);
			_serverEntries = ReadEntries(FileUtils.resRoot + "/" + DriverTPHelper.GetTPPath(DriverCommPaths.ServerDriverVerFilePath));
		}

		public void CollectNeedToUpdateFiles(out List<DriverVersionEntry> updateList, out int updateByteSizeTotal)
		{
			updateList = new List<DriverVersionEntry>();
			updateByteSizeTotal = 0;
			foreach (DriverVersionEntry serverEntry in _serverEntries.Values)
			{
				DriverVersionEntry localEntry;
				// A file is listed when it is missing locally or its version string differs. Local
				// entries that the server no longer lists are neither removed nor counted.
				// Example: server rows a,v1,10 and b,v2,5 with only a,v1 installed give [b] and a
				// total of 5.
				if (!_localEntries.TryGetValue(serverEntry.filePath, out localEntry) || localEntry.version != serverEntry.version)
				{
					updateList.Add(serverEntry);
					updateByteSizeTotal += serverEntry.byteSize;
				}
			}
		}

		public bool IsTheSameVersionWithServer(string filePath, string version)
		{
			return GetServerVersion(filePath) == version;
		}

		public string GetServerVersion(string filePath)
		{
			DriverVersionEntry serverEntry;
			// Null for an unknown path, so IsTheSameVersionWithServer is then true only for a null
			// version.
			return _serverEntries.TryGetValue(filePath, out serverEntry) ? serverEntry.version : null;
		}

		//文件已更新为服务器版本：记入本地版本文件
		public void SetLocalVersionToServer(string filePath)
		{
			// Throws KeyNotFoundException if the server list lacks filePath. The in-memory entry
			// is updated even when the write below fails, which CreateBinFile only logs.
			_localEntries[filePath] = _serverEntries[filePath];
			// The whole list is rewritten each call, in dictionary enumeration order, joined by \n
			// with no trailing newline.
			string content = string.Join("\n", _localEntries.Values.Select(entry => entry.filePath + "," + entry.version + "," + entry.byteSize));
			FileUtils.CreateBinFile(localDriverVerFilePath, Encoding.UTF8.GetBytes(content));
		}

		private static Dictionary<string, DriverVersionEntry> ReadEntries(string path)
		{
			Dictionary<string, DriverVersionEntry> entries = new Dictionary<string, DriverVersionEntry>();
			if (FileUtils.IsFileExists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] fields = line.Split(',');
					// Lines that don't split into exactly three fields, such as blank lines, are
					// skipped. A non-numeric size makes int.Parse throw, and a repeated path keeps
					// its last row.
					if (fields.Length == 3)
					{
						entries[fields[0]] = new DriverVersionEntry { filePath = fields[0], version = fields[1], byteSize = int.Parse(fields[2]) };
					}
				}
			}
			return entries;
		}
	}
}

/*
 * One version-list row. GenVersion makes a version string: the 32-character lowercase hex MD5 of
 * the bytes.
 */
using System;
using System.Security.Cryptography;

namespace Zero.Plugins.UpdateSys
{
	//版本文件中的一行：filePath,version,byteSize
	public class DriverVersionEntry
	{
		public string filePath;
		public string version;
		public int byteSize;

		public static string GenVersion(byte[] content)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLower();
			}
		}
	}
}

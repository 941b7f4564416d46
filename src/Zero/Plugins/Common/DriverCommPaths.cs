/*
 * Relative file names for the updater; callers prefix them with a root folder or the theme-park
 * folder.
 */
namespace Zero.Plugins.Common
{
	public static class DriverCommPaths
	{
		public const string UrlListFilePath = "UrlList.txt";
		/// <summary>
		/// The installed list and the server list both use the filePath,version,byteSize rows that
		/// DriverVersionMgr reads.
		/// </summary>
		public const string LocalDriverVerFilePath = "LocalDriverVersion.txt";
		public const string ServerDriverVerFilePath = "DriverVersion.txt";
		public const string GameVersionFilePath = "GameVersion.txt";
		public const string DllFilePath = "Assembly-CSharp.dll";
		public const string ZeroJarFilePath = "Zero.jar";
		public const string DriverLoadViewFilePath = "DriverLoadView.prefab";
		public const string GameStartDataFilePath = "GameStartData.prefab";
	}
}

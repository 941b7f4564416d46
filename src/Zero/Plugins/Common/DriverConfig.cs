/*
 * Process-wide start-up settings: update switch, frame rate, design resolution and the parsed URL
 * list.
 */
using Zero.Plugins.UpdateSys;

namespace Zero.Plugins.Common
{
	public static class DriverConfig
	{
		public static bool isCheckUpdate;
		public static int defaultFrame = 30;
		public static int GameResolutionWidth = 1280;
		public static int GameResolutionHeight = 720;
		public static byte[] urlListContent;
		public static UrlList urlList;
	}
}

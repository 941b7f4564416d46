/*
 * Result codes, and the callback type that reports updater errors.
 */
namespace Zero.Plugins.UpdateSys
{
	public static class LogRespondData
	{
		public delegate void SimLogRespond(int code, string msg);

		public const int RES_WRITE_FAILED = 526;
		public const int DLL_LOAD_FAILED = 530;
	}
}

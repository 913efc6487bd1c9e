/*
 * Holds two delegate shapes for reporting a numeric result code with a message, plus the result
 * codes that callers pass to them.
 */
namespace Zero.Plugins.Utils
{
	public static class LogRespondData
	{
		public delegate void LogRespond(int server_id, long uid, int code, string code_msg);
		public delegate void SimLogRespond(int code, string code_msg);
		public static int RES_DOWNLOAD_FAILED = 1001;
		public static int RES_WRITE_FAILED = 1002;
		public static int RES_MD5CHECK_FAILED = 1003;
		public static int RES_VERSION_ERROR = 1004;
		public static int DLL_LOAD_FAILED = 1005;
		public static int CDN_SWITCH_TO_BACKUP = 1016;
	}
}

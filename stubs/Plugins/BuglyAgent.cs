// Stand-in for the Bugly crash-report plugin's BuglyAgent: records its settings (no reports are sent).
public static class BuglyAgent
{
	public static bool DebugMode, ExceptionHandlerEnabled;
	public static string AppId;

	public static void ConfigDebugMode(bool enable) { DebugMode = enable; }
	public static void InitWithAppId(string appId) { AppId = appId; }
	public static void EnableExceptionHandler() { ExceptionHandlerEnabled = true; }
}

// SLua generated-binding replacement.
public class Lua_DownloadManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "DownloadManager"); } }

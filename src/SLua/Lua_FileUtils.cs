// SLua generated-binding replacement.
public class Lua_FileUtils : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "FileUtils"); } }

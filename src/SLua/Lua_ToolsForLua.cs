// SLua generated-binding replacement.
public class Lua_ToolsForLua : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ToolsForLua"); } }

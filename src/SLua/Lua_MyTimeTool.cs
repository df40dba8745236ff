// SLua generated-binding replacement.
public class Lua_MyTimeTool : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MyTimeTool"); } }

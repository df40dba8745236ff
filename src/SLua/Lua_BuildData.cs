// SLua generated-binding replacement.
public class Lua_BuildData : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "BuildData"); } }

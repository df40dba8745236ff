// SLua generated-binding replacement.
public class Lua_MarchLine : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MarchLine"); } }

// SLua generated-binding replacement.
public class Lua_PathLine : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "PathLine"); } }

// SLua generated-binding replacement.
public class Lua_DontDestroy : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "DontDestroy"); } }

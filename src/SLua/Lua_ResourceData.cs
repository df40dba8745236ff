// SLua generated-binding replacement.
public class Lua_ResourceData : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ResourceData"); } }

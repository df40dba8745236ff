// SLua generated-binding replacement.
public class Lua_ResourcePoolManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ResourcePoolManager"); } }

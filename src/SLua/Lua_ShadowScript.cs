// SLua generated-binding replacement.
public class Lua_ShadowScript : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ShadowScript"); } }

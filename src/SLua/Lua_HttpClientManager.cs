// SLua generated-binding replacement.
public class Lua_HttpClientManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "HttpClientManager"); } }

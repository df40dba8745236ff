// SLua generated-binding replacement.
public class Lua_CryptoBase : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CryptoBase"); } }

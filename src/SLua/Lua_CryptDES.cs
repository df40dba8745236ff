// SLua generated-binding replacement.
public class Lua_CryptDES : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CryptDES"); } }

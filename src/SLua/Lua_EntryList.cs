// SLua generated-binding replacement.
public class Lua_EntryList : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "EntryList"); } }

// SLua generated-binding replacement.
public class Lua_EnhanceScrollView : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "EnhanceScrollView"); } }

// SLua generated-binding replacement.
public class Lua_CSharpMainScene : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CSharpMainScene"); } }

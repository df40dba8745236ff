// SLua generated-binding replacement.
public class Lua_CSharpUtils : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CSharpUtils"); } }

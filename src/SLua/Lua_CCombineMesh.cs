// SLua generated-binding replacement.
public class Lua_CCombineMesh : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CCombineMesh"); } }

// SLua generated-binding replacement.
public class Lua_LuaSceneObjectFind : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LuaSceneObjectFind"); } }

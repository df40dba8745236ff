// SLua generated-binding replacement.
public class Lua_MainSceneCD : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MainSceneCD"); } }

// SLua generated-binding replacement.
public class Lua_LordGameObjectPreloader : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LordGameObjectPreloader"); } }

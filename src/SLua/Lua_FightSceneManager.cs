// SLua generated-binding replacement.
public class Lua_FightSceneManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "FightSceneManager"); } }

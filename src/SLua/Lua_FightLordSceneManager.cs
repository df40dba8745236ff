// SLua generated-binding replacement.
public class Lua_FightLordSceneManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "FightLordSceneManager"); } }

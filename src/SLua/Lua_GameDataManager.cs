// SLua generated-binding replacement.
public class Lua_GameDataManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "GameDataManager"); } }

// SLua generated-binding replacement.
public class Lua_AudioMgr : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AudioMgr"); } }

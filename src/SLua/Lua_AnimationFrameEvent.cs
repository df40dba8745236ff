// SLua generated-binding replacement.
public class Lua_AnimationFrameEvent : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AnimationFrameEvent"); } }

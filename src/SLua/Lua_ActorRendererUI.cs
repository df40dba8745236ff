// SLua generated-binding replacement.
public class Lua_ActorRendererUI : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ActorRendererUI"); } }

// SLua generated-binding replacement.
public class Lua_CameraPathController : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CameraPathController"); } }

// SLua generated-binding replacement.
public class Lua_TextureManage : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "TextureManage"); } }

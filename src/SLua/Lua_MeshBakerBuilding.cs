// SLua generated-binding replacement.
public class Lua_MeshBakerBuilding : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MeshBakerBuilding"); } }

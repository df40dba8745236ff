// The C#-to-Lua call helper, over LuaSvr.mainState.
using SLua;

public class CsharpCallLuaMgr
{
    public static CsharpCallLuaMgr instance = new CsharpCallLuaMgr();

    public void CallLuaFun(string luaChunk)
    {
        if (LuaSvr.mainState != null)
        {
            LuaSvr.mainState.doString(luaChunk);
        }
    }

    /// <summary>
    /// Calls the Lua global function when it exists; a null args calls it with no arguments.
    /// </summary>
    public object Call(string luaFuncName, params object[] args)
    {
        if (LuaSvr.mainState == null)
        {
            return null;
        }
        LuaFunction func = LuaSvr.mainState.getFunction(luaFuncName);
        if (func == null)
        {
            return null;
        }
        return args == null ? func.call() : func.call(args);
    }

    /// <summary>
    /// Lua decides whether the plot tap goes ahead; false when Lua has no answer.
    /// </summary>
    public bool CallPlotClickEnd(int plotId)
    {
        object ret = Call("CallPlotClickEnd", plotId);
        return ret is bool && (bool)ret;
    }
}

// The config enums; values are stored as ints in "ConfigSetting".

public class GameConst
{
    //取什么样版本查询列表
    public enum ServerListUrl
    {
        Online,
        Local,
    }

    //取什么样的充值状态
    public enum ChargeState
    {
        NoPay,
        GooglePlay,
    }

    //取什么样的登录方式
    public enum LoginFlow
    {
        Facebook,
        Guest,
    }

    //取什么样的登录服务器; Online_NA is server 42, the only one that goes through IPConvert
    public enum LoginSever
    {
        Local,
        Online_Test,
        Online_NA = 42,
    }

    //跳过新手引导
    public enum Guide
    {
        NOSKIP,
        SKIP,
    }

    //login type=10000 表示guest
    public enum LoginType
    {
        Guest = 10000,
        GooglePlay,
        linefriends,
        Twitter,
    }
}

// The protobuf messages (login, battle report, PVE fight) with the fields the code uses.
using System.Collections.Generic;
using ProtoBuf;

namespace NCLogin
{
    [ProtoContract]
    public class LoginPB
    {
        [ProtoMember(1)] public string accountid;
        [ProtoMember(2)] public int thissvrzoneid;
        [ProtoMember(3)] public List<RoleInfo> rsprolelist = new List<RoleInfo>();
    }

    [ProtoContract]
    public class RoleInfo
    {
        [ProtoMember(1)] public int roleid;
        [ProtoMember(2)] public int validatekey;
    }
}

namespace tutorial
{
    [ProtoContract]
    public class SCBattleReport
    {
        [ProtoMember(1)] public int BattleReportID;
        [ProtoMember(2)] public bool IsWin;
    }

    [ProtoContract]
    public class CSFightPVE
    {
        [ProtoMember(1)] public int err;
    }
}

/// <summary>
/// CSFightPVE carries no hero id in this code, so the message passes through unchanged.
/// </summary>
public class HeroIDFacadeHandle
{
    public static readonly HeroIDFacadeHandle instance = new HeroIDFacadeHandle();

    public tutorial.CSFightPVE Facade(tutorial.CSFightPVE msg)
    {
        return msg;
    }
}

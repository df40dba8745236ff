/*
 * Holds the client's single network session. It picks a server port, creates a SocketManager to
 * connect, and tracks the connection state that the socket's threads report through the
 * socketWrapper callbacks. Outgoing commands are packed into sendBuf and handed to the socket
 * either at once by SendCMDMessage or later by Update, once the socket's staging buffer is free.
 * Each whole package from the receive thread arrives in receivedBufFromCPPCurlWrapper, which
 * checks it, answers heartbeats and login steps itself, records battle and PVE results in static
 * fields, and queues commands for popReceivedNetCmd or getCmdLua.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using tutorial;
using System;
using SLua;
using Random = System.Random;

[CustomLuaClass()]
public class NetCenter : Singleton<NetCenter>
{
    #region port
    /// <summary>
    /// Static, so once it is set CheckPort stops parsing, and ports keeps the list from that first
    /// call.
    /// </summary>
    private static bool isCheckPort = false;
    private List<int> ports = new List<int>();
    /// <summary>
    /// 选择此次链接的端口
    /// </summary>
    /// <param name="_port"></param>
    /// <returns></returns>
    private int CheckPort(string _port)
    {
        if(!isCheckPort)
        {
            isCheckPort = true;
            ports.Clear();
            if(_port.Contains("="))
            {
                // Ports are separated by '='. For example, "30001=30002" fills ports with both and
                // picks one at random as the first to try.
                var ts = _port.Split('=');
                foreach (var t in ts)
                {
                    ports.Add(Convert.ToInt32(t));
                }
                var r = new Random();
                var index = r.Next(0, ports.Count);
                return ports[index];
            }
            else
            {
                var port = Convert.ToInt32(_port);
                ports.Add(port);
                return port;
            }
        }
        // Later calls ignore _port and return the port already in use.
        return server_port;
    }
    /// <summary>
    /// 端口顺序访问
    /// </summary>
    /// <param name="port"></param>
    /// <returns></returns>
    private int SwitchPort(int port)
    {
        // Moves to the port after the given one and wraps to the first. With ports 30001, 30002,
        // 30003 and port 30003, index 2 is the last, so 30001 comes back. A port not in the list
        // counts as index 0.
        var nextPort = ports[0];
        var index = 0;
        for(int i = 0; i < ports.Count; i++)
        {
            if (port == ports[i])
            { 
                index = i;
                break;
            }
        }
        if(index < ports.Count-1)
        {
            nextPort = ports[index + 1];
        }

        return nextPort;
    }
    #endregion


    public LoginFlow loginFlow;

    /// <summary>
    /// Written by the socket threads through the socketWrapper callbacks and read by
    /// SendCMDMessage, Update and GetState.
    /// </summary>
    SOCKETSTATE state, prestate;

    /// <summary>
    /// Pool of CommandMessage objects handed back through PushReUseNetCmd.
    /// </summary>
    private Queue<CommandMessage> mReUseNetCmdQueue = new Queue<CommandMessage>();

     string server_ip = string.Empty;
     int server_port = 30000;
     public string account = string.Empty;
     public int svr = 1;

    /// <summary>
    /// Set to the queue size after each enqueue in receivedBufFromCPPCurlWrapper, and zeroed on
    /// stop.
    /// </summary>
    int mAvailableCmdCount;
    CommandPackage sendBuf;
    CommandPackage receivedBuf;
    /// <summary>
    /// Results of the latest battle report and PVE messages, overwritten on the receive thread by
    /// each new one.
    /// </summary>
    public static tutorial.SCBattleReport m_battleReport = null;
    public static int battleReportID=0;
    public static tutorial.CSFightPVE PVEHeroInfoCD = null;
    public static int pveErr = -1;
    /// <summary>
    /// Lock shared by the caller's thread and the socket's connect and receive threads, guarding
    /// sendBuf, receivedBuf and the received queue.
    /// </summary>
    static readonly System.Object obj = new System.Object();
    Queue<CommandMessage> mReceivedNetCmdVector;

    SocketManager socket;

    int fixedCount = 0;

    public NetCenter()
    {
        state = prestate = SOCKETSTATE.SS_INIT;
        mAvailableCmdCount = 0;
        sendBuf = receivedBuf = null;
        mReceivedNetCmdVector = new Queue<CommandMessage>();
    }

    public static NetCenter ShareNetCenter()
    {
        return Singleton<NetCenter>.Instance;
    }

    public void StartConnect(string _host, string _port)
    {
        // An empty host keeps the previous server_ip, and a port of 0 keeps server_port.
        var tPort = CheckPort(_port);
        if (_host != string.Empty)
        {
            server_ip = _host;
        }
        if (tPort != 0)
        {
            server_port = tPort;
        }
        // Stops a running socket, then clears state, buffers and the received queue, before the
        // new attempt.
        StopNetCenter();
        lock (obj)
        {
        if (sendBuf == null)
        {
            sendBuf = new CommandPackage();
            receivedBuf = new CommandPackage();
        }
        else
        {
            state = prestate = SOCKETSTATE.SS_INIT;
            mAvailableCmdCount = 0;
            sendBuf.Reset();
            receivedBuf.Reset();
            mReceivedNetCmdVector.Clear();
        }
        state = SOCKETSTATE.SS_CONNECTING;
        }
        // A socket left from an earlier attempt means this is a reconnect, so the next port in the
        // list is tried.
        if (socket != null)
        {
            socket.stopAndDestory();
            socket = null;
            server_port = SwitchPort(server_port);
        }
        socket = new SocketManager();
        socket.Connect(server_ip, server_port);
    }

    public void StopNetCenter()
    {
        _CloseSocket();
        // The clears take obj after the socket is closed: the close joins the receive thread,
        // which may be waiting for obj; the connect callback sends under it.
        lock (obj)
        {
        mAvailableCmdCount = 0;
        sendBuf = receivedBuf = null;
        mReceivedNetCmdVector.Clear();
        prestate  = state = SOCKETSTATE.SS_INIT;
        }
    }

    /// <summary>
    /// Commands are accepted only while connected; otherwise they are dropped. When the socket's
    /// staging buffer is busy, the command stays in sendBuf and Update sends it together with any
    /// later ones.
    /// </summary>
    public void SendCMDMessage(ref CommandMessage cmd)
    {
        lock (obj)
        {
        if (state == SOCKETSTATE.SS_CONNECTED)
        {
            if (sendBuf == null)
            {
                sendBuf = new CommandPackage();
            }
            sendBuf.Push(cmd);
            if (socket.isWriteBufAvailabel())
            {
                socket.SendBuf(sendBuf.DataBytes(), sendBuf.DataSize());
                // The bytes are already copied into the socket's staging buffer, so sendBuf can be
                // emptied.
                sendBuf.Reset();
            }
        }
        }
    }

    public SOCKETSTATE  GetState()
    {
        return state;
    }

    public int GetAvailableCmdCount()
    {
        return mAvailableCmdCount;
    }

    public void socketWrapperConnectTimeout()
    {
        // The three socketWrapper callbacks run on the socket's threads, and prestate keeps the
        // state from before each change.
        prestate = state;
        state = SOCKETSTATE.SS_CONNECT_TIMEOUT;
    }

    public void socketWrapperConnected()
    {
        prestate = state;
        state = SOCKETSTATE.SS_CONNECTED;
    }

    public void socketWrapperDisconnected()
    {
        prestate = state;
        state = SOCKETSTATE.SS_CLOSED;
    }

    /// <summary>
    /// Called on the receive thread with one whole package. A package that fails CheckIntegrity is
    /// dropped entirely; otherwise each command is popped in order and either answered here or
    /// queued.
    /// </summary>
    public void receivedBufFromCPPCurlWrapper(ref byte[] _buff, int _buffSize)
    {
        lock (obj)
        {
            if( receivedBuf == null)
            {
                receivedBuf = new CommandPackage();
            }
            receivedBuf.Duplicate(_buff, _buffSize);
            if (!receivedBuf.CheckIntegrity())
            {
                receivedBuf.Reset();
                return;
            }

            int totalCount = receivedBuf.CommandCount();
            // The count is read once before the loop, because PopNext lowers the stored count as
            // it goes.
            for (int i = 0; i < totalCount; i++)
            {
                CommandMessage msg = new CommandMessage();
                receivedBuf.PopNext(ref msg);

                // A cmd 0, action 0 command is answered with the same empty command and is not
                // queued.
                if( msg.Cmd() == 0 && msg.Action() == 0){
                    //心跳                     
                    SendHeartBeatCmd();
                    continue;
                }else{
                    if(loginFlow == LoginFlow.normal)
                {
                    // The body of the login reply, after its first 26 bytes, is read as a LoginPB.
                    // The first role's id and validatekey go back in a new command, and the reply
                    // itself is not queued.
                    if(msg.Cmd() == CMD_GAME_LOGIN.CMD && msg.Action() == CMD_GAME_LOGIN.REQ_LOGIN_ACTION_BACK)
                    {
                        var data = msg.DataBytes();
                        var d = new byte[data.Length - 26];
                        Array.Copy(data, 26, d, 0,data.Length - 26);
                        
                        var login = Serilizer.Deserialize<NCLogin.LoginPB>(d);
                        var roleid = login.rsprolelist[0].roleid;
                        var validatekey = login.rsprolelist[0].validatekey;

                        CommandMessage loginMsg = new CommandMessage();
                        loginMsg.Reset();
                        loginMsg.PutCmd(0x1105);
                        loginMsg.PutAction(0x01);
                        loginMsg.WriteInt(roleid);
                        loginMsg.WriteInt(validatekey);

                        // C# locks are re-entrant, so SendCMDMessage can take obj again on this
                        // thread.
                        SendCMDMessage(ref loginMsg);
                        
                        continue;
                    }
                    else if(msg.Cmd() == 0x1105 && msg.Action() == 0x02)
                    {
                        var code = msg.ReadByte();
                        if(code == 0x01)
                        {

                        }
                        continue;
                    }
                }
                //战斗
                if (msg.Cmd() == 0x1241 && msg.Action() == 0x82)
                {
                    var data = msg.DataBytes();
                    var d = new byte[data.Length - 26];
                    System.Array.Copy(data, 26, d, 0, data.Length - 26);
                    try
                    {
                        var t_battleReport = Serilizer.Deserialize<tutorial.SCBattleReport>(d);
                        if (t_battleReport != null)
                        {
                          
                            //客户端发起战斗
                            m_battleReport = t_battleReport;
                            battleReportID = t_battleReport.BattleReportID;
                        }
                    }
                    catch (Exception e)
                    {
                       
                    }
                }
                if (msg.Cmd() == 0x120A && msg.Action() == 0x1D)
                {
                    var data = msg.DataBytes();
                    var d = new byte[data.Length - 26];
                    Array.Copy(data, 26, d, 0, data.Length - 26);
                    try
                    {
                        PVEHeroInfoCD = Serilizer.Deserialize<tutorial.CSFightPVE>(d);
                        if (PVEHeroInfoCD.err != -1)
                        {
                        }
                        // err is stored before the result is replaced by the one
                        // HeroIDFacadeHandle returns.
                        pveErr = PVEHeroInfoCD.err;
                        PVEHeroInfoCD = HeroIDFacadeHandle.instance.Facade(PVEHeroInfoCD);
                        
                    }
                    catch (Exception e)
                    {

                    }
                    
                }
                if (msg.Cmd() == 0x1241 && msg.Action() == 0x97)
                {
                    var data = msg.DataBytes();
                    var d = new byte[data.Length - 26];
                    System.Array.Copy(data, 26, d, 0, data.Length - 26);
                    try
                    {
                        var t_battleReport = Serilizer.Deserialize<tutorial.SCBattleReport>(d);
                        if (t_battleReport != null)
                        {
                          
                            //客户端发起战斗
                            m_battleReport = t_battleReport;
                            battleReportID = t_battleReport.BattleReportID;
                            GlobalValue.DebugError("BATTLEREPORTID:" + battleReportID);
                            
                        }
                    }
                    catch (Exception e)
                    {
                       
                    }
                }
                if(msg.Cmd() == 0x1241 && msg.Action() == 0x90)
                {
                    var data = msg.DataBytes();
                    var d = new byte[data.Length - 26];
                    System.Array.Copy(data, 26, d, 0, data.Length - 26);
                    try
                    {
                        var t_battleReport = Serilizer.Deserialize<tutorial.SCBattleReport>(d);
                        if (t_battleReport != null)
                        {

                            //客户端发起战斗
                            m_battleReport = t_battleReport;
                            battleReportID = t_battleReport.BattleReportID;
                        }
                    }
                    catch (Exception e)
                    {

                    }
                    
                }
                }
                // Every command that reaches this point is queued, including those decoded above.
                mReceivedNetCmdVector.Enqueue(msg);
                mAvailableCmdCount = mReceivedNetCmdVector.Count;
            }

            // Readies receivedBuf for the next package with iRPos back at 8.
            receivedBuf.Reset();
        }
    }

    /// <summary>
    /// Gives null when the queue is empty. getCmdLua does the same through its return value.
    /// </summary>
    public void popReceivedNetCmd(out CommandMessage msg)
    {
        lock (obj)
        {
            if (mReceivedNetCmdVector.Count > 0)
            { 
                msg = mReceivedNetCmdVector.Dequeue();
            }
            else
            {
                msg = null;   
            }
        }
    }

    public void popReUseNetCmd(out CommandMessage msg)
    {
        // Reused messages are Reset before they are handed out, and an empty pool yields a new
        // one.
        if (mReUseNetCmdQueue.Count > 0)
        {
            msg = mReUseNetCmdQueue.Dequeue();
            msg.Reset();
        }
        else
        {
            msg = new CommandMessage();
        }
    }

    public void PushReUseNetCmd(CommandMessage msg)
    {
        mReUseNetCmdQueue.Enqueue(msg);
    }

    public CommandMessage getCmdLua()
    {
        CommandMessage msg = null;
        lock (obj)
        {
            if (mReceivedNetCmdVector.Count > 0)
            {
                msg = mReceivedNetCmdVector.Dequeue();

            }
            else
            {
                msg = null;
            }
        }
        return msg;
    }

    void _CloseSocket()
    {
        // Only a socket whose receive loop is running is stopped here. StartConnect destroys any
        // other socket before reconnecting.
        if (socket != null && socket.IsRunning)
        {
            socket.stopAndDestory();
        }
    }

    public  void Update()
    {
        if (prestate != state) 
        { 
            prestate = state; 
        }
        // Under obj: the receive thread pushes heartbeat and login replies into sendBuf.
        lock (obj)
        {
        if (state == SOCKETSTATE.SS_CONNECTED)
        {
            // Returning inside the lock releases it. Commands wait while sendBuf is empty or the
            // socket's staging buffer is still full.
            if (sendBuf.CommandCount() == 0)
            {
                return;
            }
            if (socket.isWriteBufAvailabel() == false)
            {
                return;
            }
            socket.SendBuf(sendBuf.DataBytes(), sendBuf.DataSize());
            sendBuf.Reset();
        }
        }
    }

    public void FixedUpdate()
    {
        // Counts calls and wraps to 0 on reaching STHEARTBEATINTERVAL. With an interval of 3 the
        // count runs 1, 2, 0.
        fixedCount++;
        if (fixedCount >= Constants.STHEARTBEATINTERVAL)
        {
            fixedCount = 0;
        }
    }

    double GetTimestamp()
    {
        // Seconds since the Unix epoch in UTC, fractions included.
        return (System.DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    private void SendHeartBeatCmd()
    {
        // Sent only while connected. It is called from receivedBufFromCPPCurlWrapper, so this
        // heartbeat answers one from the server.
        if(state==SOCKETSTATE.SS_CONNECTED){
            CommandMessage msg = new CommandMessage();
            msg.PutCmd(0);
            msg.PutAction(0);
            SendCMDMessage(ref msg);
        }
    }


}

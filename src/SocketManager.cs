/*
 * Runs one TCP connection on background threads for NetCenter. Connect starts a connect thread
 * that waits up to 3 seconds. Success starts the receive thread and, in the normal login flow,
 * sends the login command, while a timeout or failure retries once before reporting a disconnect.
 * The receive thread does all socket reads and writes: it sends what NetCenter staged and
 * assembles length-prefixed packages, passing each whole one to NetCenter. State goes back through
 * NetCenter's socketWrapper callbacks, and stopAndDestory ends the session without reporting it.
 */
using UnityEngine;
using System;
using System.Net.Sockets;

//Socket net
using System.Threading;
using SLua;

#region Export

/// <summary>
/// Command and action codes of the login exchange. NetCenter answers the REQ_LOGIN_ACTION_BACK
/// reply itself.
/// </summary>
public class CMD_GAME_LOGIN
{
	public const  UInt16 CMD			                    = 0x1101;	//命令
	public const  UInt16 REQ_LOGIN_ACTION                  = 0x01;		//请求操作号
	public const  UInt16 REQ_LOGIN_ACTION_BACK				= 0x02;		//请求操作返回号

}
#endregion

public  class SocketManager
{
    NetCenter _netCenter;
    string _currIP;
    int _currPort;
    int _tryConnectCount;

    /// <summary>
    /// True from a successful connect until close or disconnect. The receive loop runs only while
    /// it is true.
    /// </summary>
    bool _isrunning;
    //handle socket connect operate
    bool _notifyToExit;

    /// <summary>
    /// Holds one incoming package, length prefix included, so no package may exceed
    /// STMAXREADBUFSIZE.
    /// </summary>
    byte[] mReadBuf = new byte[Constants.STMAXREADBUFSIZE];

    /// <summary>
    /// NetCenter copies into mTWriteBuf, and the receive thread moves that into mWriteBuf to send,
    /// which frees mTWriteBuf for the next package.
    /// </summary>
    byte[] mTWriteBuf = new byte[Constants.STMAXWRITEBUFSIZE];
    byte[] mWriteBuf = new byte[Constants.STMAXWRITEBUFSIZE];
    Socket clientSocket;

    Thread receiveThread;
    Thread connectThread;
    /// <summary>
    /// Read state is the expected length from the prefix (0 until known) and the bytes read so far.
    /// Write state is the staged size, the in-flight length and how much of it is sent.
    /// </summary>
    int mReadBufExpectedDataSize;
    int mReadBufDataReadAvailableSize;
    int mTAvailableWriteBufDataSize;  
    int mWriteBufExpectedDataSize;
    int mWriteBufDataOffsetToSend;

    public SocketManager()
    {
        _netCenter = Singleton<NetCenter>.Instance;
    }

    public bool IsRunning
    {
        get
        {
            return _isrunning;
        }
    }
    /// <summary>
    /// Pending writes take priority over reads. Poll waits are in microseconds. ret keeps the last
    /// result, and a negative one ends the loop, closes the socket (after an error it no longer
    /// reports connected, so _close skips it), reports the disconnect and clears the buffer counters.
    /// </summary>
    void _onStreamSocket()
    {
        int ret = 0;

        while (!_notifyToExit && _isrunning)
        {
            if (mWriteBufExpectedDataSize > 0 || mTAvailableWriteBufDataSize > 0)
            {
                if (clientSocket.Poll(100, SelectMode.SelectWrite))
                {
                    ret = _sendToSocket();
                }
            }
            else if (clientSocket.Poll(30, SelectMode.SelectRead))
            {
                ret = _readfromsocket();
            }

            if (ret < 0)
            {
                break;
            }
        }
        if (ret < 0)
        {
            clientSocket.Close();
        }
        _notifyDisconnected();
        _resetBuf();
    }


  
    bool _close()
    {
        // Clearing _isrunning ends the receive loop, so the Join below can return. The staged
        // write size is not cleared here.
        mReadBufExpectedDataSize = 0;
        mReadBufDataReadAvailableSize = 0;
        mWriteBufExpectedDataSize = 0;
        mWriteBufDataOffsetToSend = 0;
        _isrunning = false;

        try
        {
            if( receiveThread != null && receiveThread.IsAlive )
            { 
                receiveThread.Join();
                receiveThread = null;
            }
            return true;
        }
        catch(Exception e)
        {
            Debug.LogException(e);
            return false; 
        }
        finally
        {
            // The socket is shut down in finally, so it closes even if stopping the thread throws.
            if (clientSocket != null && clientSocket.Connected)
            {
                clientSocket.Shutdown(SocketShutdown.Both);
                clientSocket.Close();
                clientSocket = null;
            }

        }
    }

    /// <summary>
    /// 重连
    /// </summary>
    void _ReConnect()
    {
        // Reconnects with the stored IP and port only when closing succeeded.
        if(_close())
        {
            _StartConnectASynSocket();
        }
    }

    void _stopConnectThread()
    {
        try
        {
            // Not the calling thread itself: a timeout's retry and disconnect notice run on it.
            if (connectThread != null && connectThread.IsAlive && connectThread != Thread.CurrentThread)
            {
                connectThread.Abort();
                connectThread = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(" _stopConnectThread " + e.ToString());
        }
    }

  
    void _StartConnectASynSocket()
    {
        //重连之前 先关闭已有的连接
        _stopConnectThread();
        connectThread = new Thread(_onConnet);
        connectThread.IsBackground = true;
        connectThread.Start();
    }

    void _onConnet()
    {
        try
        {
            AddressFamily addressFamily;
            var ipStr =string.Empty;
            // IPv6SupportMidleware supplies the address string and family that the socket is
            // created with.
            IPv6SupportMidleware.getIPType(_currIP, _currPort.ToString(), out ipStr, out addressFamily);

            clientSocket = new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.NoDelay = true;

            //调用极速关闭方式
            LingerOption lo = new LingerOption(false, 0);
            clientSocket.LingerState = lo;

            IAsyncResult ar = clientSocket.BeginConnect(ipStr, _currPort,  _onConnect_Sucess, clientSocket);
            // Blocks this connect thread for up to 3000 ms. If the attempt has not finished by
            // then, the timeout path takes over.
            if (!ar.AsyncWaitHandle.WaitOne(3000, true))
            {
                _onConnect_Outtime();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    void _onConnect_Sucess(IAsyncResult iar)
    {
        try
        {
            //防止卡死
            clientSocket.EndConnect(iar);

            _tryConnectCount = 0;
            // _isrunning must be true before the receive thread starts, or its loop would end at
            // once. This also marks NetCenter connected, so the login command below is accepted.
            _notifyConnected();
            receiveThread = new Thread(_onStreamSocket);
            receiveThread.IsBackground = true;
            receiveThread.Start();

            //Login
            if (Singleton<NetCenter>.Instance.loginFlow == LoginFlow.normal)
            {
                var t_login = new NCLogin.LoginPB();
                t_login.accountid = Singleton<NetCenter>.Instance.account;
                t_login.thissvrzoneid = Singleton<NetCenter>.Instance.svr;
                var loginInfo = Serilizer.Serialize<NCLogin.LoginPB>(t_login);
                CommandMessage login = new CommandMessage();
                login.Reset();
                login.PutCmd(CMD_GAME_LOGIN.CMD);
                login.PutAction(CMD_GAME_LOGIN.REQ_LOGIN_ACTION);
                var stream =new ByteArray(loginInfo);
                login.WriteProtobuf(stream);
                _netCenter?.SendCMDMessage(ref login);
            }     
        }
        catch (SocketException e)
        {
            Debug.LogError(e.ToString());
            _onConnect_Outtime();
        }
    }

    void _onConnect_Outtime()
    {
        // Example: the first timeout finds _tryConnectCount at 0, raises it to 1 and reconnects. A
        // second finds 1, resets it and reports the disconnect.
        _stopConnectThread();

        if(!_needRetryConnect())
        {
            _notifyDisconnected();
        }
    }

    void _notifyDisconnected()
    {
        _isrunning = false;
        //把连接通知给逻辑层 逻辑层进行处理  select session 
        if (!_notifyToExit && _netCenter != null)
        {
            _netCenter.socketWrapperDisconnected();
        }
    }

    void _notifyConnected()
    {
        _isrunning = true;
        if (_netCenter != null)
        {
            _netCenter.socketWrapperConnected();
        }
    }


    bool _needRetryConnect()
    {
        if(_tryConnectCount >= 1)
        {
            _tryConnectCount = 0;
            return false;
        }
        Debug.LogError("_needRetryConnect " + _tryConnectCount);
        _tryConnectCount++;
        _ReConnect();
        return true;
    }

    void notifyrecvdata(ref byte[] _buff, int _buffSize)
    {
        // The field is read once: stopAndDestory may clear it from the main thread.
        var netCenter = _netCenter;
        if (IsRunning && !_notifyToExit && netCenter != null)
        {
            // NetCenter copies the bytes while handling the call, so mReadBuf can be reused once
            // it returns.
            netCenter.receivedBufFromCPPCurlWrapper(ref mReadBuf, mReadBufExpectedDataSize);
        }
    }

    int _sendToSocket()
    {
        // The staged package moves in only when the previous one is fully sent. Clearing
        // mTAvailableWriteBufDataSize lets NetCenter stage the next.
        if( mWriteBufExpectedDataSize == 0 && mTAvailableWriteBufDataSize > 0 )
        {
           
            Array.Copy(mTWriteBuf, 0, mWriteBuf, 0, mTAvailableWriteBufDataSize);
            mWriteBufExpectedDataSize = mTAvailableWriteBufDataSize;
            mWriteBufDataOffsetToSend = 0;
            mTAvailableWriteBufDataSize = 0;
        }

        if(mWriteBufExpectedDataSize > 0)
        {
            SocketError ret;
            // Send may write only part. With 300 bytes expected and 200 sent, the offset becomes
            // 200 and the next pass sends the last 100 from there.
            int bytesOutput = clientSocket.Send(mWriteBuf, mWriteBufDataOffsetToSend, ( mWriteBufExpectedDataSize - mWriteBufDataOffsetToSend ), SocketFlags.None, out ret);

            if ( ret == SocketError.Success )
            {
                mWriteBufDataOffsetToSend += bytesOutput;
                
                if (mWriteBufDataOffsetToSend >= mWriteBufExpectedDataSize)
                {
                    mWriteBufDataOffsetToSend = 0;
                    mWriteBufExpectedDataSize = 0;
                }
            }
            else{
                Debug.LogWarning(" _sendToSocket failed error " + ret.ToString());
                return -1;
            }

        }

        return 0;

    }

    int _readfromsocket()
    {
        // First phase: read until the length prefix is in, asking for at most STMINHEADERSIZE
        // bytes in total.
        if (mReadBufDataReadAvailableSize < Constants.STMINPKLENSIZE)
        { 
            SocketError ret;

            int nRet = clientSocket.Receive(mReadBuf, mReadBufDataReadAvailableSize, (Constants.STMINHEADERSIZE - mReadBufDataReadAvailableSize), SocketFlags.None, out ret);
            if (ret == SocketError.Success)
            {
                // Receive returning 0 without an error means the peer closed the connection.
                if (nRet > 0)
                {
                    mReadBufDataReadAvailableSize += nRet;
                }
                else
                { 
                    //disconnect
                    Debug.LogError(" socket disconnect error occured");
                    return -1;
                }

                if (mReadBufDataReadAvailableSize >= Constants.STMINPKLENSIZE)
                {
                    // The prefix is the package's total length, itself included. It is read as an
                    // unsigned int in machine byte order and checked against the read buffer size.
                    mReadBufExpectedDataSize = (int)BitConverter.ToUInt32(mReadBuf, 0);
                    if (mReadBufExpectedDataSize > Constants.STMAXREADBUFSIZE || mReadBufExpectedDataSize < Constants.STMINPKLENSIZE)
                    {
                        Debug.LogError(" Socket  packet size is too large, close socket");
                        return -1;
                    }
                    // A package that is only its length is complete already.
                    if (mReadBufDataReadAvailableSize == mReadBufExpectedDataSize)
                    {
                        notifyrecvdata(ref mReadBuf, mReadBufExpectedDataSize);
                        mReadBufDataReadAvailableSize = 0;
                        mReadBufExpectedDataSize = 0;
                    }
                }
            }
            else
            {
                Debug.LogError(" _readfromsocket failed 544 error" + ret.ToString());
                EventManager.GetInstance().PostEvent(30001);
                return -1;
            }

        }
        else if (mReadBufDataReadAvailableSize < mReadBufExpectedDataSize)
        {
            SocketError ret;
            int nRet = clientSocket.Receive(mReadBuf, mReadBufDataReadAvailableSize, mReadBufExpectedDataSize - mReadBufDataReadAvailableSize, (SocketFlags.None), out ret);
            if (ret == SocketError.Success)
            {
                if (nRet > 0)
                {
                    mReadBufDataReadAvailableSize += nRet;
                }
                else
                {
                    //disconnect
                    CSharpUtils.LogWarning(" some socket rec error occured");
                    return -1;
                }

                if( mReadBufDataReadAvailableSize == mReadBufExpectedDataSize )
                {
                    notifyrecvdata(ref mReadBuf, mReadBufExpectedDataSize);
                    mReadBufDataReadAvailableSize = 0;
                    mReadBufExpectedDataSize = 0;
                }
                else if(mReadBufDataReadAvailableSize > mReadBufExpectedDataSize)
                { 
                    Debug.LogWarning("some socket rec overflow occured");
                }
            }
            else
            {
                Debug.LogError(" _readfromsocket failed 589 error " + ret.ToString());
                EventManager.GetInstance().PostEvent(30001); 
                return -1;
            }
        }
        return 0;
    }

    public void Connect(string _currIP, int _currPort)
    {
        // Ignored while a session is running. NetCenter creates a new SocketManager for each
        // StartConnect.
        if (!IsRunning)
        {
            this._currIP = _currIP;
            this._currPort = _currPort;
            this._StartConnectASynSocket();
        }
    }

    public  void SendBuf(byte[] _buf, int len)
    {
        // This check only logs, and the package is still staged.
        if (_buf.Length == 0 || len <= Constants.STMINPKLENSIZE)
        {
            CSharpUtils.LogWarning("sendbuf buf is  too small ignore");
        }
        if (!IsRunning)
        {
            CSharpUtils.LogWarning("socket is not running,sendbuf failed");
            return;
        }
        // Only one package is staged at a time. NetCenter keeps later commands in its sendBuf
        // until isWriteBufAvailabel returns true.
        if (!isWriteBufAvailabel())
        {
            CSharpUtils.LogWarning("mTAvailableWriteBufDataSize is not zero");
            return;
        }

        if (len > Constants.STMAXWRITEBUFSIZE)
        {
            CSharpUtils.LogError("sendBuf buf is  too large");
            return;
        }

        System.Array.Copy(_buf, 0, mTWriteBuf, 0, len);
        mTAvailableWriteBufDataSize = len;
    }

    public bool isWriteBufAvailabel()
    {
        if( mTAvailableWriteBufDataSize > 0 )
        {
            return false;
        }
        return true;
    }

    void _resetBuf()
    {
        // Runs when the receive loop ends and, unlike _close, also clears the staged size.
        mReadBufExpectedDataSize = 0;
        mReadBufDataReadAvailableSize = 0;
        mWriteBufExpectedDataSize = 0;
        mWriteBufDataOffsetToSend = 0;
        mTAvailableWriteBufDataSize = 0;
    }

    //不是强制 只是从 NetCenter里面dispose 的 
   public void stopAndDestory()
    {
        // Setting _notifyToExit first stops the receive loop and keeps the disconnect from being
        // reported. Clearing _netCenter makes the remaining callbacks skip NetCenter.
        _notifyToExit = true;
        _netCenter = null;
        _close();
    }
}

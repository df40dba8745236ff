// The network constants and socket/login enums (see CommandPackage, CommandMessage, SocketManager, NetCenter).
public class Constants
{
    public const int CMD_HEAD_LEN = 24;             // cmd u16, action u16, 4 extensions u32, body length u32
    public const int DEFAULT_COMMAND_SIZE = 256;
    public const int COMMAND_INCREMENT = 256;
    public const int MAX_NUMBER_SIZE = 8;
    public const int DEFAULT_PACKAGE_SIZE = 1024;
    public const int STMAXREADBUFSIZE = 64 * 1024;  // largest package accepted, and the largest the server stand-in sends
    public const int STMAXWRITEBUFSIZE = 64 * 1024;
    public const int PACKAGE_INCREMENT = STMAXREADBUFSIZE;  // so the (byte[], int) ctor fits any accepted package
    public const int MAX_PACKAGE_SIZE = STMAXREADBUFSIZE + 1;
    public const int STMINPKLENSIZE = 4;
    public const int STMINHEADERSIZE = 4;
    public const int STHEARTBEATINTERVAL = 250;     // FixedUpdate ticks: 5 s at 0.02 s
}

public enum SOCKETSTATE
{
    SS_INIT,
    SS_CONNECTING,
    SS_CONNECTED,
    SS_CONNECT_TIMEOUT,
    SS_CLOSED,
}

public enum LoginFlow
{
    normal = 0,
}

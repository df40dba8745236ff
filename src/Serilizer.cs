// The protobuf helper: protobuf-net serialization of the message contracts.
using System.IO;

/// <summary>
/// Turns a message into bytes and back through protobuf-net, with a new in-memory stream per call.
/// </summary>
public static class Serilizer
{
    public static byte[] Serialize<T>(T msg)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            ProtoBuf.Serializer.Serialize(ms, msg);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// data must hold exactly one message, since the stream is read to its end.
    /// </summary>
    public static T Deserialize<T>(byte[] data)
    {
        using (MemoryStream ms = new MemoryStream(data))
        {
            return ProtoBuf.Serializer.Deserialize<T>(ms);
        }
    }
}

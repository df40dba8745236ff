/*
 * Stores one network command in a growable byte array: a fixed header of CMD_HEAD_LEN bytes
 * followed by a payload. A read cursor and a write cursor both start just after the header. Write
 * methods append at the write cursor and grow the array through Resize. Read methods consume from
 * the read cursor and give a default value when too few written bytes remain. Header fields sit at
 * fixed offsets and are reached by absolute index through the Set/Get methods, which never move
 * either cursor. DataBytes stamps the payload size into the header and returns a copy of
 * everything written.
 */
using System;
using System.Text;
using UnityEngine;
using SLua;

[Serializable]
[CustomLuaClass]
public class CommandMessage
{
    /// <summary>
    /// Holds the header in [0, CMD_HEAD_LEN) and the payload after it; only bytes below iWPos count
    /// as message content.
    /// </summary>
    private byte[] _data;   //command data dntity
    /// <summary>
    /// Index of the next byte to read; reads succeed only while enough bytes lie between it and
    /// iWPos.
    /// </summary>
    private int iRPos;  //read position
    /// <summary>
    /// End of written data, and also the total message length that DataBytes returns.
    /// </summary>
    private int iWPos;  //write position
    private int iBufSize;   //data buffer size

    public CommandMessage()
    {
        iBufSize = Constants.DEFAULT_COMMAND_SIZE;
        _data = new byte[iBufSize];
        // Starting both cursors past the header keeps payload reads and writes off the header,
        // which is filled by index through the Put methods.
        iRPos = iWPos = Constants.CMD_HEAD_LEN;
    }

    public static CommandMessage NewCommandMessage()
    {
        return new CommandMessage();
    }

    public int Capacity()
    {
        return iBufSize;
    }

    /// <summary>
    /// Grows only when incSize bytes would not fit after iWPos, and always by at least
    /// COMMAND_INCREMENT; e.g. iBufSize 100, iWPos 98, incSize 4 gives 100 + max(4,
    /// COMMAND_INCREMENT). Only bytes before iWPos are carried into the new array.
    /// </summary>
    public void Resize(int incSize)
    {
        if (iWPos + incSize > iBufSize)
        {
            if (incSize < Constants.COMMAND_INCREMENT)
                incSize = Constants.COMMAND_INCREMENT;

            byte[] tmp = new byte[iBufSize + incSize];
            Array.Copy(_data, 0, tmp, 0, iWPos);
            _data = tmp;

            tmp = null;
            iBufSize += incSize;
        }
    }

    /// <summary>
    /// Rewinds both cursors without clearing bytes, so header values set earlier remain in place.
    /// </summary>
    public void Reset()
    {
        iWPos = iRPos = Constants.CMD_HEAD_LEN;
    }

    /// <summary>
    /// The new instance's write cursor is at CMD_HEAD_LEN, so Resize(iBufSize) leaves its capacity
    /// at least the source's before the written bytes are copied.
    /// </summary>
    public CommandMessage Copy()
    {
        CommandMessage copy = new CommandMessage();
        copy.Resize(this.iBufSize);
        Array.Copy(this._data, copy._data, this.iWPos);
        copy.iRPos = this.iRPos;
        copy.iWPos = this.iWPos;
        return copy;
    }

    public int GetWritableBytes()
    {
        return iBufSize - iWPos;
    }

    public int BytesLeft()
    {
        return iWPos - iRPos;
    }

    /// <summary>
    /// Moves the cursor by pos relative to its current place; it neither calls Resize nor clamps.
    /// </summary>
    public void SeekWPos(int pos)
    {
        iWPos += pos;
    }

    public void SeekRPos(int pos)
    {
        iRPos += pos;
    }

    public int GetRPos()
    {
        return iRPos;
    }

    public int GetWPos()
    {
        return iWPos;
    }

    /// <summary>
    /// Payload length without the header; e.g. with iWPos at CMD_HEAD_LEN + 10 this returns 10.
    /// </summary>
    public int GetCmd()
    {
        return iWPos - Constants.CMD_HEAD_LEN;
    }

    /// <summary>
    /// Writing the size first means every call updates header offset 20; the returned array has
    /// iWPos bytes, header included.
    /// </summary>
    public byte[] DataBytes()
    {
        this.PutCmdDataSize();

        byte[] bytes = new byte[iWPos];
        Array.Copy(_data, 0, bytes, 0, iWPos);
        return bytes;
    }

    public int GetDataSize()
    {
        return iWPos;
    }

    /// <summary>
    /// Reads by absolute index, ignoring the cursors, and is bounded by the buffer size rather than
    /// iWPos; beyond the buffer it gives 0.
    /// </summary>
    public byte GetByte(int index)
    {
        if (index < iBufSize)
            return _data[index];
        return 0;
    }

    public Int16 GetShort(int index)
    {
        if (index + 1 < iBufSize)
            return BitConverter.ToInt16(_data, index);
        return 0;
    }

    public Int32 GetInt(int index)
    {
        if (index + 3 < iBufSize)
            return BitConverter.ToInt32(_data, index);
        return 0;
    }

    /// <summary>
    /// Returns 0 when no unread byte remains, the same value as a real zero byte.
    /// </summary>
    public byte ReadByte()
    {
        if (iRPos < iWPos)
        {
            return _data[iRPos++];
        }
        return 0;
    }

    /// <summary>
    /// When fewer than 4 bytes remain it returns 0.00001f and still advances the cursor by 4.
    /// </summary>
    public float ReadFloat()
    {
        if (iRPos + 4 > iWPos)
        {
            iRPos += 4;
            return 0.00001f;
        }
        float value = BitConverter.ToSingle(_data, iRPos);
        iRPos += 4;
        return value;
    }

    public UInt16 ReadUShort()
    {
        return (UInt16)ReadShort();
    }

    /// <summary>
    /// Needs two unread bytes (iRPos + 1 &lt; iWPos); otherwise it returns 0 and the cursor stays
    /// put.
    /// </summary>
    public Int16 ReadShort()
    {
        if (iRPos + 1 < iWPos)
        {
            Int16 value = BitConverter.ToInt16(_data, iRPos);
            iRPos += 2;
            return value;
        }
        return 0;
    }

    public UInt32 ReadUInt()
    {
        return (UInt32)ReadInt();
    }

    /// <summary>
    /// Needs four unread bytes; otherwise it returns 0 without moving.
    /// </summary>
    public Int32 ReadInt()
    {
        if (iRPos + 3 < iWPos)
        {
            Int32 value = System.BitConverter.ToInt32(_data, iRPos);
            iRPos += 4;
            return value;
        }
        return 0;
    }

    /// <summary>
    /// Expects a 4-byte byte count then UTF-8 bytes, as WriteString produces. A count of 5 with 3
    /// bytes left yields an empty string, with the prefix already consumed.
    /// </summary>
    public string ReadString()
    {
        Int32 len = ReadInt();
        if (len < 0 || len > BytesLeft())
        {
            return string.Empty;
        }
        byte[] strbuf = new byte[len];
        Array.Copy(_data, iRPos, strbuf, 0, len);
        string value = Encoding.UTF8.GetString(strbuf);
        iRPos += len;
        return value;
    }

    /// <summary>
    /// Uses a 2-byte unsigned length prefix, as WriteProtobuf writes, so one block carries at most
    /// 65535 bytes.
    /// </summary>
    public SLua.ByteArray ReadProtoBuf()
    {
        ushort len = ReadUShort();
        if (len > BytesLeft())
        {
            return new SLua.ByteArray(new byte[0]);
        }
        byte[] strbuf = new byte[len];
        Array.Copy(_data, iRPos, strbuf, 0, len);
        iRPos += len;
        return new SLua.ByteArray(strbuf);
    }

    /// <summary>
    /// Each fixed-size write first reserves MAX_NUMBER_SIZE bytes; values go in BitConverter's byte
    /// order.
    /// </summary>
    public void WriteByte(byte value)
    {
        Resize(Constants.MAX_NUMBER_SIZE);
        _data[iWPos++] = value;
    }

    public void WriteFloat(float value)
    {
        Resize(Constants.MAX_NUMBER_SIZE);
        byte[] bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, _data, iWPos, 4);
        iWPos += 4;
    }

    public void WriteShort(Int16 value)
    {
        Resize(Constants.MAX_NUMBER_SIZE);
        byte[] bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, _data, iWPos, 2);
        iWPos += 2;
    }

    /// <summary>
    /// The cast keeps the same 16 bits, so 65535 is stored as the bytes of -1 and ReadUShort gives
    /// 65535 back.
    /// </summary>
    public void WriteUShort(UInt16 value)
    {
        WriteShort((Int16)value);
    }

    public void WriteInt(Int32 value)
    {
        Resize(Constants.MAX_NUMBER_SIZE);
        byte[] bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, _data, iWPos, 4);
        iWPos += 4;
    }

    public void WriteUInt(UInt32 value)
    {
        WriteInt((Int32)value);
    }

    /// <summary>
    /// Copies len bytes from the start of src; Resize is asked for exactly len when the remaining
    /// space is short.
    /// </summary>
    public void WriteBytes(byte[] src, int len)
    {
        if (len > 0)
        {
            if (len > iBufSize - iWPos)
                Resize(len);
            Array.Copy(src, 0, _data, iWPos, len);
            iWPos += len;
        }
    }
    public void WriteProtobuf(SLua.ByteArray _buf)
    {
        WriteUShort((ushort)_buf.Length);
        WriteBytes(_buf.GetData(), _buf.Length);
    }

    public void WriteBytes(byte[] src, int off, int len)
    {
        if (len > 0)
        {
            Resize(len);
            Array.Copy(src, off, _data, iWPos, len);
            iWPos += len;
        }
    }

    /// <summary>
    /// The prefix counts UTF-8 bytes, not characters; "é" takes 2 bytes, so its prefix is 2.
    /// </summary>
    public void WriteString(string value)
    {
        byte[] str = System.Text.Encoding.UTF8.GetBytes(value.ToCharArray());
        int strlen = str.Length;
        // Reserves the string bytes and the 4-byte prefix together.
        Resize(strlen + sizeof(int));
        WriteInt(strlen);

        Array.Copy(str, 0, _data, iWPos, strlen);
        iWPos += strlen;
    }

    /// <summary>
    /// Writes by absolute index without moving a cursor; an index past the buffer is ignored.
    /// </summary>
    public void SetByte(int index, byte value)
    {
        if (index < iBufSize)
            _data[index] = value;
    }

    /// <summary>
    /// 用src数据覆盖整个command
    /// </summary>
    public void CopyBytes(byte[] src, int from, int len)
    {
        // Overwrites from offset 0, header included, and sets the write cursor to len; the read
        // cursor stays where it was.
        if (iWPos + len > iBufSize)
        {
            Resize(len);
        }
        Array.Copy(src, from, _data, 0, len);
        iWPos = len;
    }

    /// <summary>
    /// A write that would run past the buffer end is skipped without notice.
    /// </summary>
    public void SetShort(int index, Int16 value)
    {
        if (index + 2 <= iBufSize)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Copy(bytes, 0, _data, index, bytes.Length);
        }
    }

    public void SetUShort(int index, UInt16 value)
    {
        SetShort(index, (Int16)value);
    }

    public void SetInt(int index, Int32 value)
    {
        if (index + 4 <= iBufSize)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Copy(bytes, 0, _data, index, bytes.Length);
        }
    }

    public void SetUInt(int index, UInt32 value)
    {
        SetInt(index, (Int32)value);
    }

    #region 包头信息
    /// <summary>
    /// Header layout: cmd at 0, action at 2, extensions at 4, 8, 12 (target id) and 16 (service
    /// class), payload size at 20.
    /// </summary>
    public void PutCmd(UInt16 aCmd)
    {
        this.SetUShort(0, aCmd);
    }

    public void PutAction(UInt16 aAction)
    {
        this.SetUShort(2, aAction);
    }

    public void PutExtension(UInt32 aExt)
    {
        this.SetUInt(4, aExt);
    }

    public void PutExtension_1(UInt32 aExt)
    {
        this.SetUInt(8, aExt);
    }
    
    public void PutExtension_2(UInt32 aExt)
    {
        this.SetUInt(12, aExt);
    }

    public void PutExtension_3(UInt32 aExt)
    {
        this.SetUInt(16, aExt);
    }

    public void SetTargetID(UInt32 aExt)
    {
        this.PutExtension_2(aExt);
    }

    public void SetServiceClass(UInt32 aExt)
    {
        this.PutExtension_3(aExt);
    }

    /// <summary>
    /// Stores the payload length, excluding the header, which DataBytes calls before copying out.
    /// </summary>
    private void PutCmdDataSize()
    {
        this.SetUInt(20, (UInt32)this.GetCmd());
    }

    /// <summary>
    /// Reading through Int16 and casting back keeps the bits, so commands above 32767 come back
    /// intact.
    /// </summary>
    public UInt16 Cmd()
    {
        return (UInt16)this.GetShort(0);
    }

    public UInt16 Action()
    {
        return (UInt16)this.GetShort(2);
    }

    public UInt32 Extension()
    {
        return (UInt32)this.GetInt(4);
    }

    public UInt32 Extension_1()
    {
        return (UInt32)this.GetInt(8);
    }

    public UInt32 Extension_2()
    {
        return (UInt32)this.GetInt(12);
    }

    public UInt32 Extension_3()
    {
        return (UInt32)this.GetInt(16);
    }

    public UInt32 GetTargetID()
    {
        return this.Extension_2();
    }

    public UInt32 GetServiceClass()
    {
        return this.Extension_3();
    }
    #endregion
}

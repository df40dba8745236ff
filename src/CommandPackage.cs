/*
 * Builds and reads a byte package of commands. Bytes 0–3 receive the package length whenever Reset
 * or DataBytes runs, bytes 4–7 hold the command count, and commands follow from offset 8. Push
 * appends a message's bytes and raises the count, while PopNext copies the next one out at iRPos
 * and lowers it. The buffer only grows.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using SLua;

[CustomLuaClass()]
[System.Serializable]
public class CommandPackage
{
    int iRPos;
    int iWPos;
    int iBufSize;
    byte[] _data;

    public CommandPackage()
    {
        iBufSize = Constants.DEFAULT_PACKAGE_SIZE;
        _data = new byte[Constants.DEFAULT_PACKAGE_SIZE];
        Reset();
    }

    /// <summary>
    /// Wraps received bytes. They are copied from offset 0, the buffer grows once by
    /// PACKAGE_INCREMENT if they exceed the default size, and reading starts after the eight header
    /// bytes.
    /// </summary>
    public CommandPackage(byte[] _buff, int _buffSize)
    {
        iBufSize = Constants.DEFAULT_PACKAGE_SIZE;
        _data = new byte[Constants.DEFAULT_PACKAGE_SIZE];
        if((iWPos + _buffSize) > iBufSize )
        {
            Resize(iBufSize + Constants.PACKAGE_INCREMENT);
        }
        else
        {
            iBufSize = Constants.DEFAULT_PACKAGE_SIZE;
            _data = new byte[Constants.DEFAULT_PACKAGE_SIZE];
        }
        Array.Copy(_buff, 0, _data, iWPos, _buffSize );

        iRPos = 8;
        iWPos = _buffSize;
    }

    ~CommandPackage()
    {
    }

    public void Push( CommandMessage msg )
    {
        Byte[] t_databytes = msg.DataBytes();
        int iMsgSize = msg.GetDataSize();

        if( (iWPos + iMsgSize) > iBufSize )
        {
            Resize( iWPos + iMsgSize);
        }
        Array.Copy(t_databytes, 0, _data, iWPos, iMsgSize );
        iWPos +=iMsgSize;

        int totalCount = CommandCount() + 1;
        SetInt( 4, totalCount );
    }

    public bool PopNext( ref CommandMessage msg )
    {
        if( iRPos >= iWPos)
        {
           return false;
        }
       // The body length is the last int of the command's head. Example: with iRPos 8 it sits at 8
       // + CMD_HEAD_LEN − 4, and a stored 12 gives msgLen 12 + CMD_HEAD_LEN, moving iRPos past the
       // whole command.
       int nextMsgDataPos = iRPos + Constants.CMD_HEAD_LEN - sizeof(int);
       int msgLen = GetInt( nextMsgDataPos ) + Constants.CMD_HEAD_LEN;

       msg.CopyBytes(_data, iRPos, msgLen );
       iRPos += msgLen;

       int totalCount = CommandCount() - 1;
       SetInt( 4, totalCount );

        return true;
    }

    public void SetWPos(int aPos)
    {
        iWPos = aPos;
    }

    public void Reset()
    {
        // Zeroing the count at offset 4 drops every pushed command.
        iWPos = iRPos = 8;
        SetInt(0, iWPos);
        SetInt(4, 0);
    }

    public int CommandCount()
    {
        return GetInt(4);
    }

    public byte[] DataBytes()
    {
        // Writes the current length into the header first, so the returned copy carries its own
        // size.
        SetInt(0, iWPos);

        Byte[] t_data = new byte[iWPos];
        Array.Copy(_data, 0, t_data, 0, iWPos);
        return t_data;
    }

    public int DataSize()
    {
        return iWPos;
    }

    public bool Duplicate(byte[] _buff, int _buffSize)
    {
        // Overwrites the buffer from offset 0 with a whole received package, header included, and
        // leaves iRPos unchanged.
        Resize(_buffSize);
        Array.Copy(_buff, 0, _data, 0, _buffSize);
        iWPos = _buffSize;
        return true;
    }

    public void SetInt(int index, int value)
    {
        if ((index + sizeof(int)) <= iBufSize)
        {
            byte[] b =  BitConverter.GetBytes(value);
            Array.Copy(b, 0, _data, index, b.Length);
        }
    }

    public int GetInt(int index)
    {
        // Reads past the written data give 0 instead of failing. SetInt likewise skips writes past
        // the buffer end.
        if (index + sizeof(int) - 1 < this.iWPos)
        {
            return BitConverter.ToInt32(_data, index);
        }
        return 0;
    }

    public void Resize(int aNewSize)
    {
        if (aNewSize > iBufSize)
        {
            byte[] t_data = new byte[aNewSize];
            Array.Copy(_data, 0, t_data, 0, iBufSize);
            _data = t_data;
            t_data = null;
            iBufSize = aNewSize;
        }
    }

    /// <summary>
    /// Walks the commands without moving iRPos. Each length must fit in what remains, and the walk
    /// must end exactly at iWPos. Example: from 8, bodies of 4 and 0 must end at 8 + 2×CMD_HEAD_LEN
    /// + 4.
    /// </summary>
    public bool CheckIntegrity()
    {
        if (( iWPos <= Constants.CMD_HEAD_LEN ) || ( iWPos >= Constants.MAX_PACKAGE_SIZE ))
        {
         return false;
        }

        int totalCount = GetInt(4);
        int tPos = iRPos;

        for (int i = 0; i < totalCount; ++i)
        {
            int nextMsgDataPos = tPos + Constants.CMD_HEAD_LEN - sizeof(int);
            int msgLen = GetInt( nextMsgDataPos ) + Constants.CMD_HEAD_LEN;
            if (msgLen < Constants.CMD_HEAD_LEN || msgLen > iWPos - tPos)
            {
                return false;
            }
            tPos += msgLen;
        }

        if (tPos != iWPos)
        {
            return false;
        }
        return true;
    }

}

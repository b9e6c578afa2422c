using System.IO;
using System.Text;

/// <summary>
/// 二进制读写流 over a file or a byte array. Little-endian numbers, a bool as one byte, a string as
/// a ushort byte count followed by its UTF-8 bytes (WriteString writes what ReadString reads).
/// </summary>
public class XQFileStream
{
    private Stream mStream;
    private BinaryReader mReader;
    private BinaryWriter mWriter;

    public XQFileStream()
    {
    }

    /// <summary>
    /// read: opens an existing file for reading only. Otherwise opens the file, or creates it, for
    /// reading and writing in place: nothing is cut, so a record can be rewritten at its offset.
    /// </summary>
    public XQFileStream(string path, bool read)
    {
        if (read)
        {
            Attach(new FileStream(path, FileMode.Open, FileAccess.Read));
        }
        else
        {
            Attach(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
        }
    }

    public bool Open(byte[] bytes)
    {
        if (bytes == null)
        {
            return false;
        }
        Attach(new MemoryStream(bytes, false));
        return true;
    }

    private void Attach(Stream stream)
    {
        mStream = stream;
        mReader = new BinaryReader(stream, Encoding.UTF8, true);
        if (stream.CanWrite)
        {
            mWriter = new BinaryWriter(stream, Encoding.UTF8, true);
        }
    }

    public void Close()
    {
        if (mStream != null)
        {
            mStream.Close();
            mStream = null;
        }
    }

    public long Position()
    {
        return mStream.Position;
    }

    public void Seek(long position)
    {
        mStream.Seek(position, SeekOrigin.Begin);
    }

    public ushort ReadUShort()
    {
        return mReader.ReadUInt16();
    }

    public int ReadInt()
    {
        return mReader.ReadInt32();
    }

    public uint ReadUInt()
    {
        return mReader.ReadUInt32();
    }

    public byte ReadByte()
    {
        return mReader.ReadByte();
    }

    public void ReadBool(ref bool value)
    {
        value = mReader.ReadByte() != 0;
    }

    public string ReadString()
    {
        ushort len = mReader.ReadUInt16();
        return Encoding.UTF8.GetString(mReader.ReadBytes(len));
    }

    public void WriteUShort(ushort value)
    {
        mWriter.Write(value);
    }

    public void WriteInt(int value)
    {
        mWriter.Write(value);
    }

    public void WriteUInt(uint value)
    {
        mWriter.Write(value);
    }

    public void WriteBool(bool value)
    {
        mWriter.Write((byte)(value ? 1 : 0));
    }

    /// <summary>
    /// A null string is written as an empty one.
    /// </summary>
    public void WriteString(string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
        mWriter.Write((ushort)bytes.Length);
        mWriter.Write(bytes);
    }
}

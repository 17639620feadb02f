// Stand-in for the network library's packet field types (PrimitiveType, PLong ... PArray<T>): a replacement
// with its own wire format, written from src/ChatServer and GuildManager's use.
// Every value is little-endian; PString is an int32 byte count followed by UTF-8 bytes; PDateTime is
// DateTime.ToBinary as an int64; PArray<T> is an int32 element count followed by the elements.
// ToBytes writes at buff[pointer] and ToType reads from there, each moving pointer past the value;
// GetSize is the byte count ToBytes writes; Assign copies the value of a field of the same type.
using System;
using System.Buffers.Binary;
using System.Text;

namespace NetworkLibrary
{
	public abstract class PrimitiveType
	{
		public PrimitiveType() { }

		public abstract void ToBytes(byte[] buff, ref int pointer);
		public abstract void ToType(byte[] buff, ref int pointer);
		public abstract int GetSize();
		public abstract void Assign(PrimitiveType value);
	}

	public class PLong : PrimitiveType
	{
		public long n;
		public PLong() { }
		public PLong(long value) { n = value; }
		public override void ToBytes(byte[] buff, ref int pointer) { BinaryPrimitives.WriteInt64LittleEndian(buff.AsSpan(pointer), n); pointer += 8; }
		public override void ToType(byte[] buff, ref int pointer) { n = BinaryPrimitives.ReadInt64LittleEndian(buff.AsSpan(pointer)); pointer += 8; }
		public override int GetSize() { return 8; }
		public override void Assign(PrimitiveType value) { n = ((PLong)value).n; }
	}

	public class PInteger : PrimitiveType
	{
		public int n;
		public override void ToBytes(byte[] buff, ref int pointer) { BinaryPrimitives.WriteInt32LittleEndian(buff.AsSpan(pointer), n); pointer += 4; }
		public override void ToType(byte[] buff, ref int pointer) { n = BinaryPrimitives.ReadInt32LittleEndian(buff.AsSpan(pointer)); pointer += 4; }
		public override int GetSize() { return 4; }
		public override void Assign(PrimitiveType value) { n = ((PInteger)value).n; }
	}

	public class PShort : PrimitiveType
	{
		public short n;
		public override void ToBytes(byte[] buff, ref int pointer) { BinaryPrimitives.WriteInt16LittleEndian(buff.AsSpan(pointer), n); pointer += 2; }
		public override void ToType(byte[] buff, ref int pointer) { n = BinaryPrimitives.ReadInt16LittleEndian(buff.AsSpan(pointer)); pointer += 2; }
		public override int GetSize() { return 2; }
		public override void Assign(PrimitiveType value) { n = ((PShort)value).n; }
	}

	public class PByte : PrimitiveType
	{
		public byte n;
		public override void ToBytes(byte[] buff, ref int pointer) { buff[pointer++] = n; }
		public override void ToType(byte[] buff, ref int pointer) { n = buff[pointer++]; }
		public override int GetSize() { return 1; }
		public override void Assign(PrimitiveType value) { n = ((PByte)value).n; }
	}

	public class PBool : PrimitiveType
	{
		public bool b;
		public override void ToBytes(byte[] buff, ref int pointer) { buff[pointer++] = (byte)(b ? 1 : 0); }
		public override void ToType(byte[] buff, ref int pointer) { b = buff[pointer++] != 0; }
		public override int GetSize() { return 1; }
		public override void Assign(PrimitiveType value) { b = ((PBool)value).b; }
	}

	public class PString : PrimitiveType
	{
		public string str = string.Empty;

		public override void ToBytes(byte[] buff, ref int pointer)
		{
			string s = str ?? string.Empty;
			int iLength = Encoding.UTF8.GetBytes(s, 0, s.Length, buff, pointer + 4);
			BinaryPrimitives.WriteInt32LittleEndian(buff.AsSpan(pointer), iLength);
			pointer += 4 + iLength;
		}
		public override void ToType(byte[] buff, ref int pointer)
		{
			int iLength = BinaryPrimitives.ReadInt32LittleEndian(buff.AsSpan(pointer));
			str = Encoding.UTF8.GetString(buff, pointer + 4, iLength);
			pointer += 4 + iLength;
		}
		public override int GetSize() { return 4 + Encoding.UTF8.GetByteCount(str ?? string.Empty); }
		public override void Assign(PrimitiveType value) { str = ((PString)value).str; }
	}

	public class PDateTime : PrimitiveType
	{
		public DateTime time;
		public override void ToBytes(byte[] buff, ref int pointer) { BinaryPrimitives.WriteInt64LittleEndian(buff.AsSpan(pointer), time.ToBinary()); pointer += 8; }
		public override void ToType(byte[] buff, ref int pointer) { time = DateTime.FromBinary(BinaryPrimitives.ReadInt64LittleEndian(buff.AsSpan(pointer))); pointer += 8; }
		public override int GetSize() { return 8; }
		public override void Assign(PrimitiveType value) { time = ((PDateTime)value).time; }
	}

	public class PArray<T> : PrimitiveType where T : PrimitiveType, new()
	{
		public T[] array = new T[0];

		public override void ToBytes(byte[] buff, ref int pointer)
		{
			BinaryPrimitives.WriteInt32LittleEndian(buff.AsSpan(pointer), array.Length);
			pointer += 4;
			for (int i = 0; i < array.Length; ++i)
				array[i].ToBytes(buff, ref pointer);
		}
		public override void ToType(byte[] buff, ref int pointer)
		{
			int iCount = BinaryPrimitives.ReadInt32LittleEndian(buff.AsSpan(pointer));
			pointer += 4;
			array = new T[iCount];
			for (int i = 0; i < iCount; ++i)
			{
				array[i] = new T();
				array[i].ToType(buff, ref pointer);
			}
		}
		public override int GetSize()
		{
			int iSize = 4;
			for (int i = 0; i < array.Length; ++i)
				iSize += array[i].GetSize();
			return iSize;
		}
		public override void Assign(PrimitiveType value)
		{
			T[] source = ((PArray<T>)value).array;
			array = new T[source.Length];
			for (int i = 0; i < source.Length; ++i)
			{
				array[i] = new T();
				array[i].Assign(source[i]);
			}
		}
	}
}

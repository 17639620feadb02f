// Stand-in for the network library's packet classes (Packet, PKS_PACKET), a replacement with its
// own wire format, written from src/ChatServer and GuildManager's use.
//
// Wire format of one packet (every number little-endian):
//   int32  frame length in bytes, these 4 bytes included
//   int16  SUP (direction)      int16  SUB (message code)
//   int16  packet version       int16  sError
//   the packet's fields, in the order of its fields array (see PacketType.cs)
// NetworkLibrary.PacketCodec turns a whole packet into such a frame and back; the chat
// server stand-in uses the same classes.
using System;
using System.Buffers.Binary;
using System.IO;
using NetworkLibrary;

/// <summary>Packet table of one connection: GetLastObject builds the empty packet for a SUP/SUB pair.</summary>
public abstract class Packet
{
	public Packet() { }

	public abstract object GetLastObject(int sup, int sub);
}

/// <summary>One message: its SUP/SUB header, version, error code and the fields in wire order.</summary>
public class PKS_PACKET : IDisposable
{
	public PrimitiveType[] fields;
	public short sError;

	private int m_iSUP;
	private int m_iSUB;
	private int m_iVersion = 1;

	public PKS_PACKET(int sup, int sub, int iFieldCount)
	{
		m_iSUP = sup;
		m_iSUB = sub;
		fields = new PrimitiveType[iFieldCount];
	}

	public int GetSUP() { return m_iSUP; }
	public int GetSUB() { return m_iSUB; }
	public int GetPacketVersion() { return m_iVersion; }
	public void SetPacketVersion(int iVersion) { m_iVersion = iVersion; }

	// A packet holds only managed fields: there is nothing to release.
	public void Dispose() { }
}

namespace NetworkLibrary
{
	/// <summary>Encodes a packet into one frame and decodes a frame back (format at the top of this file).</summary>
	public static class PacketCodec
	{
		public const int HEADER_SIZE = 12;

		public static byte[] Encode(PKS_PACKET packet)
		{
			int iSize = HEADER_SIZE;
			foreach (PrimitiveType field in packet.fields)
				iSize += field.GetSize();

			byte[] buff = new byte[iSize];
			Span<byte> head = buff.AsSpan();
			BinaryPrimitives.WriteInt32LittleEndian(head, iSize);
			BinaryPrimitives.WriteInt16LittleEndian(head.Slice(4), (short)packet.GetSUP());
			BinaryPrimitives.WriteInt16LittleEndian(head.Slice(6), (short)packet.GetSUB());
			BinaryPrimitives.WriteInt16LittleEndian(head.Slice(8), (short)packet.GetPacketVersion());
			BinaryPrimitives.WriteInt16LittleEndian(head.Slice(10), packet.sError);

			int pointer = HEADER_SIZE;
			foreach (PrimitiveType field in packet.fields)
				field.ToBytes(buff, ref pointer);
			return buff;
		}

		/// <summary>Null when the table knows no packet for the frame's SUP/SUB.</summary>
		public static PKS_PACKET Decode(global::Packet packetType, byte[] frame)
		{
			ReadOnlySpan<byte> head = frame;
			int sup = BinaryPrimitives.ReadInt16LittleEndian(head.Slice(4));
			int sub = BinaryPrimitives.ReadInt16LittleEndian(head.Slice(6));
			PKS_PACKET packet = packetType.GetLastObject(sup, sub) as PKS_PACKET;
			if (packet == null)
				return null;

			packet.SetPacketVersion(BinaryPrimitives.ReadInt16LittleEndian(head.Slice(8)));
			packet.sError = BinaryPrimitives.ReadInt16LittleEndian(head.Slice(10));

			int pointer = HEADER_SIZE;
			foreach (PrimitiveType field in packet.fields)
				field.ToType(frame, ref pointer);
			return packet;
		}

		/// <summary>Reads one whole frame from the stream; null when the stream ends first.</summary>
		public static byte[] ReadFrame(Stream stream)
		{
			byte[] length = new byte[4];
			if (!ReadFull(stream, length, 0, 4))
				return null;

			int iSize = BinaryPrimitives.ReadInt32LittleEndian(length);
			if (iSize < HEADER_SIZE)
				throw new InvalidDataException("bad frame length " + iSize);

			byte[] frame = new byte[iSize];
			Array.Copy(length, frame, 4);
			return ReadFull(stream, frame, 4, iSize - 4) ? frame : null;
		}

		private static bool ReadFull(Stream stream, byte[] buff, int offset, int count)
		{
			while (count > 0)
			{
				int iRead = stream.Read(buff, offset, count);
				if (iRead <= 0)
					return false;
				offset += iRead;
				count -= iRead;
			}
			return true;
		}
	}
}

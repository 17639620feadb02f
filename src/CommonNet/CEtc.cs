/*
 * Converts between marshaled structures and raw byte arrays, and adds date-string and shuffling
 * helpers. StructureToByte and ByteToStructure convert one record through a temporary unmanaged
 * buffer. The list, dictionary and array packers place records end to end at a fixed stride of
 * GetStructSize, and ByteToList reads them back the same way, so both sides must use the same
 * element type.
 */
using System;
using System.Collections.Generic;

using System.IO;								//Path
using System.Runtime.InteropServices;			//Marshal
using ArchLord.Protocols;

using SimpleJSON;
using NetworkLibrary;

namespace CommonNet
{
internal class CEtc {
	public CEtc() {}

	/// <summary>
	/// The length comes from the marshaled layout of the boxed value, so it equals GetStructSize of
	/// its type.
	/// </summary>
	public static byte[] StructureToByte(object obj)
	{
		int datasize = Marshal.SizeOf(obj);
		IntPtr buff = Marshal.AllocHGlobal(datasize);
		Marshal.StructureToPtr(obj, buff, false);
		byte[] data = new byte[datasize];
		Marshal.Copy(buff, data, 0, datasize);
		Marshal.FreeHGlobal(buff);
		return data;
	}

	public static object ByteToStructure(byte[] data, Type type)
	{
		// A length that differs from the type's marshaled size gives null instead of an exception,
		// so callers must check for null.
		if (Marshal.SizeOf(type) != data.Length)
			return null;

		IntPtr buff = Marshal.AllocHGlobal(data.Length);
		Marshal.Copy(data, 0, buff, data.Length);
		object obj = Marshal.PtrToStructure(buff, type);
		Marshal.FreeHGlobal(buff);

		if (Marshal.SizeOf(obj) != data.Length)
			return null;

		return obj;
	}

	public static void ListToByte<T>(List<T> list, ref byte[] array)
	{
		int iSize = GetStructSize(typeof(T));
		int iCount = list.Count;
		// For example, 3 items of a 12-byte struct resize the array to 36 bytes, filled at offsets
		// 0, 12 and 24. An empty list leaves a zero-length array.
		Array.Resize<byte>(ref array, iCount * iSize);

		int iOffset = 0;
		for (int i = 0; i < iCount; ++i)
		{
			byte[] array_tmp = StructureToByte(list[i]);
			Buffer.BlockCopy(array_tmp, 0, array, iOffset, iSize);
			iOffset += iSize;
		}
	}

	public static void DicToByte<T1, T2>(Dictionary<T1, T2> dic, ref byte[] array)
	{
		int iSize = GetStructSize(typeof(T2));
		int iCount = dic.Count;
		Array.Resize<byte>(ref array, iCount * iSize);

		int iOffset = 0;
		// Only values are written, in the dictionary's enumeration order; the keys are dropped.
		foreach(KeyValuePair<T1, T2> pair in dic)
		{
			byte[] array_tmp = StructureToByte(pair.Value);
			Buffer.BlockCopy(array_tmp, 0, array, iOffset, iSize);
			iOffset += iSize;
		}
	}

	public static void ArrayToByte<T>(T[] arrSouce, ref byte[] array)
	{
		int iSize = GetStructSize(typeof(T));
		int iCount = arrSouce.Length;
		Array.Resize<byte>(ref array, iCount * iSize);

		int iOffset = 0;
		for (int i = 0; i < iCount; ++i)
		{
			byte[] array_tmp = StructureToByte(arrSouce[i]);
			Buffer.BlockCopy(array_tmp, 0, array, iOffset, iSize);
			iOffset += iSize;
		}
	}

	/// <summary>
	/// Items are appended to whatever the list already holds. nCount records of GetStructSize bytes
	/// each are read, starting at offset 0.
	/// </summary>
	public static void ByteToList<T>(byte[] array, int nCount, ref List<T> list)
	{
		int iOffset = 0;
		
		int iSize = GetStructSize(typeof(T));
		byte[] array_tmp = new byte[iSize];
		for (int i = 0; i < nCount; ++i)
		{
			Buffer.BlockCopy(array, iOffset, array_tmp, 0, iSize);
			iOffset += iSize;
			
			T item = (T)ByteToStructure(array_tmp, typeof(T));
			if(item != null)
				list.Add(item);
			else
				return;
		}
	}
	
	// 임의의 구조체의 Packet 또는 Unicode String의 길이를 구해낸다.
	public static int GetStructSize(System.Type t)
	{
		return Marshal.SizeOf(t);
	}

	// 오늘 기준으로 랭킹 Column 명 구하기
	public static string GetRankDay()
	{
		// Each weekday moves back to the most recent Wednesday, or stays put on a Wednesday; for
		// example, Sunday minus 4 days is the Wednesday before it.
		DateTime now = DateTime.Now;
		switch (now.DayOfWeek)
		{
		case DayOfWeek.Sunday:
			now = now.AddDays(-4);	
			break;
		case DayOfWeek.Monday:
			now = now.AddDays(-5);	
			break;

		case DayOfWeek.Tuesday:
			now = now.AddDays(-6);	
			break;

		case DayOfWeek.Wednesday:	
			break;

		case DayOfWeek.Thursday:
			now = now.AddDays(-1);
			break;

		case DayOfWeek.Friday:	
			now = now.AddDays(-2);
			break;

		case DayOfWeek.Saturday:
			now = now.AddDays(-3);
			break;
		}
	
		return now.ToString("yyMMdd");
	}
	
	
	
	
	// 현재 시간 구해오는 함수
	public static string GetCurQeuryTime()
	{
		// In a custom format, '/' and ':' are replaced by the current culture's date and time
		// separators.
		return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
	}


// 중복되지 않는 랜덤 숫자 배열
public List<int> GetRandomKeys(int nCount) {
	List<int> initial_list = new List<int>();
	for (int i = 0; i < nCount; i++) {
		initial_list.Add(i);
	}

	List<int> shuffled_list = new List<int>();
	System.Random rnd = new System.Random();

	nCount--;

	for (int i = 0; i < initial_list.Count; i++) {
		// Each pick draws from the still-unused front slots, then the last unused value moves into
		// the picked slot. With 3 keys, r=1 emits 1, r=0 emits 0 (slot 0 now holds 2), and the
		// last pick emits 2, giving 1,0,2.
		int r = rnd.Next(nCount + 1);

		shuffled_list.Add(initial_list[r]);
		initial_list[r] = initial_list[nCount];

		nCount--;
	}

	return shuffled_list;
}

}

} // namespace CommonNet

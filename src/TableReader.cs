/*
 * Reads a binary table export from a byte array in sequence: fixed-size values go straight to
 * BinaryReader, while string lengths and array counts use a variable-length unsigned integer whose
 * first byte tells how many bytes follow. Calls must match the writer's field order exactly,
 * because nothing in the stream marks where one field ends and the next begins.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

public class TableReader {
	private BinaryReader m_reader;

	public TableReader(byte[] bytes) {
		m_reader = new BinaryReader(new MemoryStream(bytes));
	}

	public void Close() {
		m_reader.Close();
	}

	public bool ReadBool() {
		return m_reader.ReadBoolean();
	}

	public byte ReadByte() {
		return m_reader.ReadByte();
	}

	public byte[] ReadBytes(int count) {
		return m_reader.ReadBytes(count);
	}

	public int ReadInt() {
		return m_reader.ReadInt32();
	}

	public float ReadFloat() {
		return m_reader.ReadSingle();
	}

	/// <summary>
	/// The number of leading 1 bits in the first byte gives the count of extra bytes; the remaining
	/// low bits of that byte are the lowest bits of the value, and the extra bytes follow in
	/// little-endian order. Example: 0x85 then 0x02 is the 10xxxxxx form, giving 0x05 | 0x02
	/// &lt;&lt; 6 = 133.
	/// </summary>
	public ulong ReadCompressedULong() {
		byte headFlag = m_reader.ReadByte();
		byte avaliableCount = (byte)~headFlag;
		// Leading bit clear: the byte itself is the value, 0 to 127, and nothing more is read.
		if ((avaliableCount & 0x80) != 0) {
			return headFlag;
		}

		byte[] appendBytes;
		// Form 10xxxxxx: six value bits in the head plus one byte, up to 14 bits in total.
		if ((avaliableCount & 0x40) != 0) {
			appendBytes = m_reader.ReadBytes(1);

			ulong result = (headFlag & 0x3Fu);
			result |= (ulong)appendBytes[0] << 6;
			return result;
		}

		if ((avaliableCount & 0x20) != 0) {
			appendBytes = m_reader.ReadBytes(2);

			ulong result = (headFlag & 0x1Fu);
			result |= (ulong)appendBytes[0] << 5;
			result |= (ulong)appendBytes[1] << 13;
			return result;
		}

		if ((avaliableCount & 0x10) != 0) {
			appendBytes = m_reader.ReadBytes(3);

			ulong result = (headFlag & 0x0Fu);
			result |= (ulong)appendBytes[0] << 4;
			result |= (ulong)appendBytes[1] << 12;
			result |= (ulong)appendBytes[2] << 20;
			return result;
		}

		if ((avaliableCount & 0x8) != 0) {
			appendBytes = m_reader.ReadBytes(4);

			ulong result = (headFlag & 0x7u);
			result |= (ulong)appendBytes[0] << 3;
			result |= (ulong)appendBytes[1] << 11;
			result |= (ulong)appendBytes[2] << 19;
			result |= (ulong)appendBytes[3] << 27;
			return result;
		}

		if ((avaliableCount & 0x4) != 0) {
			appendBytes = m_reader.ReadBytes(5);

			ulong result = (headFlag & 0x3u);
			result |= (ulong)appendBytes[0] << 2;
			result |= (ulong)appendBytes[1] << 10;
			result |= (ulong)appendBytes[2] << 18;
			result |= (ulong)appendBytes[3] << 26;
			result |= (ulong)appendBytes[4] << 34;
			return result;
		}

		if ((avaliableCount & 0x2) != 0) {
			appendBytes = m_reader.ReadBytes(6);

			ulong result = (headFlag & 0x1u);
			result |= (ulong)appendBytes[0] << 1;
			result |= (ulong)appendBytes[1] << 9;
			result |= (ulong)appendBytes[2] << 17;
			result |= (ulong)appendBytes[3] << 25;
			result |= (ulong)appendBytes[4] << 33;
			result |= (ulong)appendBytes[5] << 41;
			return result;
		}

		// Form 11111110 carries no value bits in the head; seven bytes follow and form a 56-bit
		// value.
		if ((avaliableCount & 0x1) != 0) {
			appendBytes = m_reader.ReadBytes(7);

			ulong result = appendBytes[0];
			result |= (ulong)appendBytes[1] << 8;
			result |= (ulong)appendBytes[2] << 16;
			result |= (ulong)appendBytes[3] << 24;
			result |= (ulong)appendBytes[4] << 32;
			result |= (ulong)appendBytes[5] << 40;
			result |= (ulong)appendBytes[6] << 48;
			return result;
		}

		// Head byte 0xFF: a full 8-byte little-endian value follows.
		return m_reader.ReadUInt64();
	}

	public string ReadString() {
		// The prefix counts UTF-8 bytes, not characters, so a multi-byte character adds more than
		// one to it.
		int length = (int)ReadCompressedULong();
		if (length == 0) return string.Empty;

		return Encoding.UTF8.GetString(m_reader.ReadBytes(length));
	}

	// 以下为转换表格生成器导出文件中的数组
	public List<int> ReadIntArray() {
		// Element count prefix, followed by that many 4-byte ints; the float and string arrays
		// below use the same layout with their own element reader.
		int dataNum = (int)ReadCompressedULong();
		if (dataNum == 0) return new List<int>();

		List<int> arrPara = new List<int>(dataNum);
		for (int i = 0; i < dataNum; i++) {
			arrPara.Add(ReadInt());
		}
		return arrPara;
	}

	public List<float> ReadFloatArray() {
		int dataNum = (int)ReadCompressedULong();
		if (dataNum == 0) return new List<float>();

		List<float> arrPara = new List<float>(dataNum);
		for (int i = 0; i < dataNum; i++) {
			arrPara.Add(ReadFloat());
		}
		return arrPara;
	}

	public List<string> ReadStringArray() {
		int dataNum = (int)ReadCompressedULong();
		if (dataNum == 0) return new List<string>();

		List<string> arrPara = new List<string>(dataNum);
		for (int i = 0; i < dataNum; i++) {
			arrPara.Add(ReadString());
		}
		return arrPara;
	}

	public void Ignore(int size) {
		// Moves forward by size bytes from the current position without reading them.
		m_reader.BaseStream.Seek(size, SeekOrigin.Current);
	}
}

/*
 * Adds little-endian integer and length-prefixed UTF-8 string reads and writes on top of
 * MemoryStream. Each value is built from single-byte readU8 and writeU8 calls, so anything written
 * by the write methods reads back through the matching read methods in the same order.
 */
using System.Text;
using System.IO;

namespace Snippets
{
	/// <summary>
	/// Classe per facilitar la manipulació de bytes.
	/// </summary>
	public class ByteStream : MemoryStream
	{
		public ByteStream ()
		{
		}

		public ByteStream (byte[] data) : base (data)
		{
		}

		/// <summary>
		/// Obté el següent byte del stream i incrementa el punter de lectura.
		/// </summary>
		public byte readU8 ()
		{
			// ReadByte returns -1 at the end of the stream, and that case becomes
			// EndOfStreamException, so callers never get a partial value.
			int b = ReadByte ();
			if (b == -1)
				throw new EndOfStreamException ();
			return (byte)b;
		}

		/// <summary>
		/// Escriu el byte al final del stream.
		/// </summary>
		public void writeU8 (byte b)
		{
			WriteByte (b);
		}

		/// <summary>
		/// Obté el següent enter de 16 bits del stream i incrementa el punter de lectura.
		/// </summary>
		public ushort readU16 ()
		{
			// C# evaluates operands left to right, so the first byte read is the low one: bytes
			// 0x34, 0x12 give 0x1234.
			return (ushort)(readU8 () + readU8 () * 256);
		}

		/// <summary>
		/// Escriu la sencer de 16 al final del stream.
		/// </summary>
		public void writeU16 (int val)
		{
			writeU8 ((byte)(val & 0xFF));
			writeU8 ((byte)((val >> 8) & 0xFF));
		}

		/// <summary>
		/// Obté el següent enter de 32 bits del stream i incrementa el punter de lectura.
		/// </summary>
		public int readInt ()
		{
			// Same low-byte-first order over four bytes; a top byte of 128 or more pushes the sum
			// past int range, which in an unchecked context wraps to a negative value, so FF FF FF
			// FF reads as -1.
			return readU8 () + readU8 () * 256 + readU8 () * 256 * 256 + readU8 () * 256 * 256 * 256;
		}

		/// <summary>
		/// Escriu l'enter al final del stream.
		/// </summary>
		public void writeInt (int val)
		{
			writeU8 ((byte)(val & 0xFF));
			writeU8 ((byte)((val >> 8) & 0xFF));
			writeU8 ((byte)((val >> 16) & 0xFF));
			writeU8 ((byte)((val >> 24) & 0xFF));
		}

		/// <summary>
		/// Escriu la cadena  al final del stream.
		/// </summary>
		public void writeString(string str)
		{
			byte[] byteData = Encoding.UTF8.GetBytes(str);
			// The prefix keeps only the low 16 bits of the length, so readString recovers the text
			// only when its UTF-8 form is at most 65535 bytes.
			writeU16(byteData.Length);
			this.Write(byteData, 0, byteData.Length);
		}

		public string readString()
		{
			int nbytes = this.readU16();
			byte[] byteData = new byte[nbytes];
			this.Read(byteData, 0, nbytes);
			return Encoding.UTF8.GetString(byteData,0, nbytes);
		}
		public string readASCIIChar()
		{
			byte[] temp = new byte[1];
			temp[0] = this.readU8();
			string str = "";
			// The byte is cast straight to char, so values 0 to 255 map to U+0000 to U+00FF
			// without any UTF-8 decoding.
			str = str + ((char)(temp[0]));
			return str;
		}
	}
}

/*
 * Reads a line-oriented key/value format from a stream. Each entry starts with a header made of
 * optional leading tabs and a brace-enclosed key, and its value is either text running to the end
 * of the line or a byte count given inside the header. readHeader must run first: it stores the
 * value length in lastLength, which readString, skip, readBinaryData and readSerializedProperty
 * then use to consume the value. Lines starting with '/' are skipped, and the number of tabs
 * before a header is kept as a nesting level.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Snippets
{
	/// <summary>
	/// KML Reader
	/// </summary>
	public class KMLReader
	{
		/// <summary>
		/// Keys must be shorter than 256 bytes; a longer key returns KMLR_KEY_TOO_BIG.
		/// </summary>
		const int maxKeyLength = 256;
		/// <summary>
		/// Values shorter than this reuse stringData, while longer ones get a fresh array.
		/// </summary>
		const int maxStringDataLength = 8192;
		Stream input = null;
		byte[] headerData = new byte[maxKeyLength];
		byte[] stringData = new byte[maxStringDataLength];
		/// <summary>
		/// Tabs seen before the current header; a newline resets the count.
		/// </summary>
		int tabLevel;
		/// <summary>
		/// Byte count of the current binary value, or -1 when the value is text ending at a
		/// newline.
		/// </summary>
		int lastLength;

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		public KMLReader ()
		{
			tabLevel = 0;
		}
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="data">Data that will be pased to an input memory stream</param>
		public KMLReader (byte[] data)
		{
			tabLevel = 0;
			input = new MemoryStream (data);
		}
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="str">Str.System.IO stream</param>
		public KMLReader (Stream str)
		{
			tabLevel = 0;
			input = str;
		}
		/// <summary>
		/// Sets the input stream
		/// </summary>
		/// <param name="str">Str.System.IO stream</param>
		public void setInputStream (Stream str)
		{
			input = str;
		}

		/// <summary>
		/// Reads the header.
		/// </summary>
		/// <returns>KMLReader status </returns>
		/// <param name="key">Key.</param>
		public KMLReaderStatus readHeader (out string key)
		{
			int dummy = 0;
			return readHeader (out key, out dummy);
		}
		/// <summary>
		/// Reads the header and data lenght, if any
		/// </summary>
		/// <returns>KMLReader status</returns>
		/// <param name="key">Key.</param>
		/// <param name="dataLength">Data length.</param>
		public KMLReaderStatus readHeader (out string key, out int dataLength)
		{
			int i, nBytes;

			bool binary = false;
			bool multiline = false;
			key = "";
			dataLength = -1;

			lastLength = -1;

			// Pasd blanks
			tabLevel = 0;
			// Reads one byte at a time so the stream never moves past the first header character.
			while (true) {
				nBytes = input.Read (headerData, 0, 1);
				if (nBytes == 0)
					return KMLReaderStatus.KMLR_EOF;
				if (headerData [0] == 0x09) {
					tabLevel++;
				} else if (headerData [0] == '\n' || headerData [0] == '\r') {
					tabLevel = 0;
				} else {
					break;
				}
			}

			// A line starting with '/' is read to its end, and the next header is read in its
			// place.
			if (headerData [0] == '/') {
				readString (-1);
				int n;
				return readHeader (out key, out n);
			} else if (headerData [0] != '{')
				return KMLReaderStatus.KMLR_ERROR;

			// Scans the key until '}' (text value), ',' (binary value with a length) or '#'
			// (multiline); "\t\t{name}Bob" gives key "name", tab level 2 and text value "Bob".
			for (i = 0; i < maxKeyLength; i++) {
				nBytes = input.Read (headerData, i, 1);
				if (headerData [i] == ',') {
					binary = true;
					break;
				} else if (headerData [i] == '}')
					break;
				else if (headerData [i] == '#') {
					multiline = true;
					break;
				} else if (nBytes == 0) {
					break;
				}
			}
			if (i >= maxKeyLength)
				return KMLReaderStatus.KMLR_KEY_TOO_BIG;

			// The terminator character is not part of the key.
			key = Encoding.UTF8.GetString (headerData, 0, i); // Rellena la clave con caracteres para que no crashee
			if (binary) {
				lastLength = 0;
				// Parses decimal digits up to '}': "{img,12}" followed by 12 raw bytes gives key
				// "img" and lastLength 12; ten characters without a '}' throw.
				for (i = 0; i < 10; i++) {
					nBytes = input.Read (headerData, i, 1);
					if (headerData [i] == '}')
						break;
					lastLength *= 10;
					lastLength += headerData [i] - '0';
				}
				if (i >= 10)
					throw new Exception ("Binary data amount too big");
				dataLength = lastLength;
				return KMLReaderStatus.KMLR_OK;
			} else {
				if (multiline)
					throw new Exception ("Multiline data not supported yet");
				dataLength = lastLength = -1;
				return KMLReaderStatus.KMLR_OK;
			}
		}

		/// <summary>
		/// Reads the string from last found data length, if any
		/// </summary>
		/// <returns>The string.</returns>
		public string readString ()
		{
			return readString (-1);
		}
		/// <summary>
		/// Reads the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="dataLength">Data length.</param>
		public string readString (int dataLength)
		{
			// A length of -1 means the length from the last header is used.
			if (dataLength == -1)
				dataLength = lastLength;

			int i, nBytes, len;
			string str;
			if (dataLength != -1) {
				if (dataLength < maxStringDataLength) {
					// ReadAtLeast with throwOnEndOfStream false stops at the end of the stream
					// without throwing.
					input.ReadAtLeast (stringData.AsSpan (0, dataLength), dataLength, false);
					str = Encoding.UTF8.GetString (stringData, 0, dataLength); // Rellena la cadena con caracteres para que no crashee
				} else {
					byte[] temp = new byte[dataLength];
					input.ReadAtLeast (temp, dataLength, false);
					str = Encoding.UTF8.GetString (temp, 0, dataLength); // Rellena la cadena con caracteres para que no crashee
				}
			} else {
				len = maxStringDataLength;

				// Text values are read until CR, LF or end of stream; the terminator is left out,
				// and a line of 8192 bytes or more is cut at that length.
				for (i = 0; i < len; i++) {
					nBytes = input.Read (stringData, i, 1);
					if (stringData [i] == '\r' || stringData [i] == '\n' || nBytes == 0) {
						break;
					}
				}
				str = Encoding.UTF8.GetString (stringData, 0, i);
			}
			return str;
		}

		/// <summary>
		/// Skips the data
		/// </summary>
		public void skip ()
		{
			skip (-1);
		}


		/// <summary>
		/// Skip the specified number of bytes
		/// </summary>
		/// <param name="nBytes">nBytes</param>
		public void skip (int nBytes)
		{
			if (nBytes == -1)
				nBytes = lastLength;
			if (nBytes != -1) {
				// Binary values are skipped by seeking, which needs a seekable stream; text values
				// are read and discarded.
				input.Seek (nBytes, System.IO.SeekOrigin.Current);
			} else
				readString ();
		}

		/// <summary>
		/// Reads an integer value
		/// </summary>
		/// <returns>The integer value.</returns>
		public int readInteger ()
		{
			// Non-numeric or empty text reads as 0.
			return cpp.atoi (readString (), 0);
		}

		/// <summary>
		/// Reads a bool value
		/// </summary>
		/// <returns>The bool value.</returns>
		public bool readBool ()
			{
			// Any non-zero integer is true; text such as "true" parses as 0 and so reads as false.
			int val = readInteger ();
			if (val == 0)
				return false;
			return true;
			}
		/// <summary>
		/// Reads a float value
		/// </summary>
		/// <returns>The float value.</returns>
		public float readFloat ()
		{
			return cpp.atof (readString (), 0.0f);
			}

		/// <summary>
		/// Reads binary data.
		/// </summary>
		/// <param name="data">byte[]. Must be allocated with enough memory to contain the data</param>
		/// <param name="length">Length.</param>
		public void readBinaryData (byte[] data, int length)
		{
			// The caller's array must hold at least length bytes.
			input.ReadAtLeast (data.AsSpan (0, length), length, false);
		}

		/// <summary>
		/// Reads binary data. One-parameter version, does not need preallocation
		/// </summary>
		public byte[] readBinaryData ()
		{
			// Valid only straight after a binary header.
			if (lastLength < 0)
				throw new Exception ("ReadBinData " + lastLength);
			byte[] data = new byte[lastLength];
			input.ReadAtLeast (data, lastLength, false);
			return data;
		}

		/// <summary>
		/// Reads the serialized property.
		/// </summary>
		/// <returns>The serialized property.</returns>
		/// <param name="typeofTipus">Typeof tipus.</param>
		public object readSerializedProperty (Type typeofTipus)
		{
			/* Mono CSharp Version */
			if (lastLength == -1)
				throw new Exception ("non binary KML serialization");
			try {
				object o;
				byte[] data = new byte[lastLength];
				input.ReadAtLeast (data, lastLength, false);
				MemoryStream memoryDataStream = new MemoryStream (data);
				XmlSerializer serializer = new XmlSerializer (typeofTipus);
				XmlReaderSettings settings = new XmlReaderSettings ();
				// The value bytes are parsed as XML of the given type with DTDs prohibited and no
				// external resolver; any failure returns null.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create (memoryDataStream, settings)) {
					o = serializer.Deserialize (reader);
				}
				return o;
			} catch (Exception e) {
				cpp.unused (e);
					return null;
			}
		}

		/// <summary>
		/// Gets the tab level
		/// </summary>
		public int getTabLevel ()
			{
			// Nesting level of the last header read.
			return tabLevel;
			}
	}

	/// <summary>
	/// Key-value tuple
	/// </summary>
	public class KmlKeyValue
	{
		/// <summary>
		/// A plain holder for one key and its string value.
		/// </summary>
		public string key;
		public string value;
	}


}

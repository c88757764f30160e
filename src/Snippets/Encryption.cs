/*
 * Encrypts and decrypts byte arrays with a key-driven transform in which four key bits per byte
 * decide whether that byte is rotated, XORed with each of two fixed constants, and swapped with
 * its neighbour. The key is a hash of the reversed password. The output carries the key bit
 * position where encryption stopped and a hash of the plaintext, so decryption can run the steps
 * backwards from that position and then check its result. The string and Base64 overloads only
 * convert and delegate to the byte-array forms.
 */
using System;
using System.Text;
using System.IO.Compression;
using MD5;

namespace Snippets
{
	public class Encryption
	{
		int dorrarenEncrypt (byte[] data, byte[] _key)
			{
			int j;
			int i;
			int n;
			byte b;

			CyclicKey key = new CyclicKey (_key);
			
			for (n = 0; n < 1; n++) // Aplicamos 1 veces el algoritmo de encripción
				{
				for (j = 0; j < data.Length; j++)
					{
					bool bit = key.getBit ();
					// Rotates the byte right by one bit: 0b00000011 becomes 0b10000001.
					if (bit)
						data [j] = (byte)(((data [j] >> 1) & 127) | ((data [j] << 7) & 128));
					
					bit = key.getBit ();
					if (bit)
						data [j] ^= 182;

					bit = key.getBit ();
					if (bit)
						data [j] ^= 57;
						
					bit = key.getBit ();
					if (bit)
						{
						// Swaps with the previous byte; byte 0 swaps with the last byte, which the
						// loop has not yet reached.
						i = j - 1;
						if (i < 0)
							i = data.Length - 1;
						b = data [j];
						data [j] = data [i];
						data [i] = b;
						}
					}
				}
			// Four key bits are used per byte, so with a 16-byte key (128 bits) and 10 data bytes
			// the position is 40, wrapping past 128 for longer data.
			return key.getCurrentBit ();
			}

		void dorrarenDecrypt (byte[] data, byte[] _key, int firstBit)
		{
			int j;
			int i;
			int n;
			byte b;
			CyclicKey key = new CyclicKey(_key);
			// Starting where encryption stopped and reading bits backwards lets each undo step
			// consume exactly the bit that chose the matching step.
			key.setCurrentBit(firstBit);

			// Bytes are processed from last to first and the four steps run in reverse order,
			// mirroring the encryption loop.
			for (n = 0; n < 1; n++)
			{ 
				// Aplicamos 1 veces el algoritmo de encripción
				for (j = data.Length - 1; j >= 0; j--)
				{
					bool bit;

					bit = key.getPreviousBit();
					if (bit)
					{
						i = j - 1;
						if (i < 0)
							i = data.Length - 1;

						b = data [j];
						data [j] = data [i];
						data [i] = b;
					}

					bit = key.getPreviousBit();
					if (bit)
						data [j] ^= 57;
					bit = key.getPreviousBit();

					if (bit)
						data [j] ^= 182;

					bit = key.getPreviousBit();
					// A left rotation by one bit, the inverse of the right rotation applied during
					// encryption.
					if (bit)
						data [j] = (byte)((((data [j] << 1) & 254) | ((data [j] >> 7) & 1)));
				}

			}
			}

		/// <summary>
		/// Encrypts a string and returns the encrypted byte array
		/// </summary>
		/// <returns>The encrypted array.</returns>
		/// <param name="inputString">Input string.</param>
		/// <param name="maskedPassword">Masked password.</param>
		public byte[] encryptToArray (string inputString, string maskedPassword)
		{
			byte[] uncompressed = Encoding.UTF8.GetBytes (inputString);
			return encryptToArray (uncompressed, maskedPassword);
		}

		public string encryptToBase64 (string inputString, string maskedPassword)
		{
			byte[] uncompressed = Encoding.UTF8.GetBytes (inputString);
			return encryptToBase64 (uncompressed, maskedPassword);
		}

		public string encryptToBase64 (byte[] data, string maskedPassword)
		{
			byte[] encryptedArray = encryptToArray (data, maskedPassword);
			return System.Convert.ToBase64String (encryptedArray);
		}

		public  byte[] encryptToArray (byte[] data, string maskedPassword)
		{
			// Works on a copy so the caller's array is left unchanged.
			data = (byte[])data.Clone ();
			string _maskedPassword = "";
			for (int i = 0; i < maskedPassword.Length; i++) {
				// Builds the password reversed, one character at a time: "abc" becomes "cba".
				_maskedPassword += maskedPassword.Substring (maskedPassword.Length - 1 - i, 1);
			}

			byte[] keyHash = MD5Core.GetHash (Encoding.UTF8.GetBytes (_maskedPassword));

			byte[] dataHash;
			// The plaintext hash is taken before the data is transformed, so decryption can verify
			// its output.
			dataHash = MD5Core.GetHash (data);
			int actualBit;
			actualBit = dorrarenEncrypt (data, keyHash);

			// Output layout: 4 bytes holding the start bit little-endian, then the data hash, then
			// the encrypted bytes.
			byte[] finalData = new byte[data.Length + dataHash.Length + 4];
			dataHash.CopyTo (finalData, 4);
			data.CopyTo (finalData, 4 + dataHash.Length);
			finalData [0] = (byte)((actualBit & 0xFF));
			finalData [1] = (byte)(((actualBit >> 8) & 0xFF));
			finalData [2] = (byte)(((actualBit >> 16) & 0xFF));
			finalData [3] = (byte)(((actualBit >> 24) & 0xFF));
	
			return finalData; 
		}

		public string decryptToString (string  encryptedStringB64, string maskedPassword, out bool correctDecryption)
			{
			// FromBase64String throws FormatException on text that is not valid Base64.
			byte[] encData =   System.Convert.FromBase64String (encryptedStringB64);
			return decryptToString (encData, maskedPassword, out correctDecryption);
			}

		public string decryptToString (byte[] encryptedData, string maskedPassword, out bool correctDecryption)
		{
			byte[] decArray = decryptToArray (encryptedData, maskedPassword, out correctDecryption);
			if (decArray == null)
				return null;
			return Encoding.UTF8.GetString (decArray, 0, decArray.Length);
		}

		public byte[] decryptToArray (string encryptedData, string maskedPassword, out bool correctDecryption)
			{
			byte[] encData = System.Convert.FromBase64String (encryptedData);
			return decryptToArray (encData, maskedPassword, out correctDecryption);
			}
		public byte[] decryptToArray (byte[] encryptedData, string maskedPassword, out bool correctDecryption)
		{
			int startingBit = 0;

			{
				/* Integer Version */
				string _maskedPassword = "";
				for (int i = 0; i < maskedPassword.Length; i++) {
					_maskedPassword += maskedPassword.Substring (maskedPassword.Length - 1 - i, 1);
				}

				byte[] keyHash = MD5Core.GetHash (Encoding.UTF8.GetBytes (_maskedPassword));
				// Rebuilds the 4-byte little-endian bit position written during encryption.
				startingBit = encryptedData [0] + (encryptedData [1] * 256) + (encryptedData [2] * 256 * 256) + (encryptedData [3] * 256 * 256 * 256);
				// Assumes a 16-byte hash after the 4-byte position, so the ciphertext starts at
				// offset 20; input shorter than 20 bytes gives a negative array size, which
				// throws.
				byte[] realData = new byte[encryptedData.Length - 16 - 4];
				for (int i = 0; i < realData.Length; i++)
					realData [i] = encryptedData [i + 20];

				this.dorrarenDecrypt (realData, keyHash, startingBit);

				byte[] dataHash;
				dataHash = MD5Core.GetHash (realData);
				int n;
				for (n = 0; n < 16; n++)
				{
					if(dataHash [n] != encryptedData [n+4])
						break;
				}
				// correctDecryption is true only when all 16 hash bytes match; a wrong password or
				// altered data sets it to false.
				if (n != 16)
					correctDecryption = false;
				else
					correctDecryption = true;
					
				// The decrypted bytes are returned even when the check failed, so callers must
				// test correctDecryption.
				return realData;
				/* End of Integer Version */
			}
			
		}

	}
}

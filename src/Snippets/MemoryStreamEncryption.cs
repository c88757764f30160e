/*
 * Extension methods that encrypt or decrypt a MemoryStream's entire contents through Encryption
 * into a new stream. They return null on any exception, and decryption also returns null when the
 * hash check fails.
 */
using System.IO;

namespace Snippets
{
	public static class MemoryStreamEncryption
	{
		public static MemoryStream getEncryptedMemoryStream (this MemoryStream ms, string key)
		{

			try {
				Encryption crypt = new Encryption ();
				// ToArray copies every byte regardless of the current Position.
				byte[] encData = crypt.encryptToArray (ms.ToArray (), key);

				return new MemoryStream (encData);

			} catch {
				return null;
			}
		}

		public static MemoryStream getDecryptedMemoryStream (this MemoryStream ms, string key)
		{
			try {
				bool success;

				Encryption crypt = new Encryption ();
				byte[] decData = crypt.decryptToArray (ms.ToArray (), key, out success);
				if (!success)
					return null;
				return new MemoryStream (decData);
				} catch {
				return null;
			}
		}
	}
}

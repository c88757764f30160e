/*
 * Walks the bits of a key array, least significant bit of each byte first, and wraps from the last
 * bit back to the first in both directions. A caller can therefore step forward through the key
 * and later step back over exactly the same bits in reverse.
 */
namespace Snippets
{
	/// <summary>
	/// This class implements a cyclic key to use with DORRAREN encryption. Can get all the bits in the key, one by one, in a cyclic order. 
	/// When the last bit in the key is reached, next continues in the first bit.
	/// </summary>
	public class CyclicKey
	{
		/// <summary>
		/// The position is the pair nByte, nBit; the key must hold at least one byte for any read
		/// to work.
		/// </summary>
		byte[] key;
		int nByte;
		int nBit;



		/// <summary>
		/// Initializes a new instance of the <see cref="CyclicKey"/> class.
		/// </summary>
		/// <param name="_key">The byte array containing the key</param>
		public CyclicKey (byte[] _key)
		{
			key = _key;
			nBit = 0;
			nByte = 0;
		}

		/// <summary>
		/// Gets the next bit.
		/// </summary>
		public bool getBit ()
		{
			bool bit;
			int bitmask = 1 << nBit;
			if ((key [nByte] & bitmask) != 0)
				bit = true;
			else
				bit = false;

			nBit++;
			if (nBit >= 8) {
				nBit = 0;
				nByte++;
				if (nByte >= key.Length)
					nByte = 0; // Para poder hacer ciclico, perpetuo
			}
			return bit;
		}

		/// <summary>
		/// Gets the previous bit.
		/// </summary>
		public bool getPreviousBit ()
		{
			
			// Steps back before reading, so this returns the same bit the most recent getBit call
			// returned.
			nBit--;
			if (nBit < 0) {
				nBit = 7;
				nByte--;
				if (nByte < 0)
					nByte = key.Length - 1; // Para poder hacer ciclico, perpetuo
			}

			bool bit;
			int bitmask = 1 << nBit;
			if ((key [nByte] & bitmask) != 0)
				bit = true;
			else
				bit = false;
				
			return bit;
		}

		/// <summary>
		/// Gets the current bit of the key.
		/// </summary>
		public int getCurrentBit ()
			{
			// Flat bit position: byte 2, bit 3 gives 19, and setCurrentBit(19) restores it because
			// 19 & 7 = 3 and 19 / 8 = 2.
			return nByte * 8 + nBit;
			}

		/// <summary>
		/// Sets the current bit of the key.
		/// </summary>
		/// <param name="actualBit">Actual bit.</param>
		public void setCurrentBit  (int actualBit)
			{
			nBit = actualBit & 7;
			// Expects a position below key.Length * 8, such as one returned by getCurrentBit.
			nByte = actualBit / 8;
			}
	}
}

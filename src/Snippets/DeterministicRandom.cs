/*
 * A seeded pseudo-random generator. getUInt scrambles the stored seed with shifts, xors and a
 * multiply and keeps the result as the next seed, so one seed always gives the same sequence.
 * Every other method draws from getUInt, and srand restarts the sequence from a chosen seed.
 */
namespace Snippets
{
	public class DeterministicRandom
	{
		uint randSeed = 1898399284;
		
		public uint getUInt() { // Deterministic random
			uint i = randSeed;
			i = i ^ 61 ^ (i >> 16);
			i = i + (i << 3);

			i = i ^ (i >> 4);
			i = i * 668265261;

			i = i ^ (i >> 15);
			randSeed = i;
			return randSeed;
		}
		
		public int getInt() {
			return (int) this.getUInt();
		}
		public float getFloat() { // return float from 0.0 to 1.0
			// Keeps the low 24 bits and divides by 2^24, so the result lies in [0, 1); for example
			// 8388608 gives 0.5.
			uint ru = this.getUInt() & 0x00FFFFFF;
			return (float) ru / (0x00FFFFFF + 1);
		}
		public float getFloatBetween(float f1, float f2) {
			return f1 + (f2-f1) * this.getFloat();
		}
		public int getIntBetween(int v1, int v2) {
			return v1 + (int) ((v2-v1) * this.getFloat());
		}
		public int randBetween(int v1, int v2) {
			return getIntBetween(v1,v2);
		}
		public float fRandBetween(float v1, float v2) {
			return getFloatBetween(v1,v2);
		}
		public bool chance(int percentage0100) {
			// The cast truncates, so val runs 0..99; chance(30) is true for 30 of those 100
			// values.
			int val = getIntBetween(0,100);
			if (val < percentage0100) return true;
			return false;
		}
		public bool chance(float percentage0100) {
			int val = getIntBetween(0,100);
			if (val < percentage0100) return true;
			return false;
		}

		public bool getBool() {
			return chance(50);
		}
		public void srand(uint rs) {
			randSeed = rs;
		}
	}
}

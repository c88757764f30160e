/*
 * Gathers C-style helpers: string-to-number parsing with a fixed culture that falls back to a
 * default instead of throwing, UTF-8 conversion between strings and bytes, random values drawn
 * from one shared Random, and small thread and filename utilities.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using System.Text;

namespace Snippets
	{
	public class cpp
		{
		/// <summary>
		/// The en-US number format makes '.' the decimal separator whatever the device culture is.
		/// </summary>
		static private System.Globalization.NumberFormatInfo formatInfo = new System.Globalization.CultureInfo ("en-US").NumberFormat;

		public static System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo ("en-US");


		public static float atof (string str, float defaultValue = 0.0f)
			{
			// Empty text returns the default without trying to parse, and any parse failure
			// returns it too.
			if (str == "")
				return defaultValue;
			try
				{
				// Convert.ToSingle returns 0 for a null string, not the default.
				return Convert.ToSingle (str, formatInfo);
				}
			catch 
				{
				return defaultValue;
				}
			}

		public static double atod (string str, double defaultValue = 0.0)
			{
			if (str == "")
				return defaultValue;
			try
				{
				return Convert.ToDouble (str, formatInfo);
				}
			catch 
				{
				return defaultValue;
				}
			}

		public static int atoi (string str)
			{
			return atoi (str, 0);
			}
		public static bool atob (string str)
		{
			// Only these exact spellings count as words; anything else, such as "TRUE", goes
			// through atoi, where non-numeric text gives 0 and so false, while "2" gives true.
			if (str == "false" || str == "False") return false;
			if (str == "true" || str == "True") return true;
			if (str == "yes" || str == "Yes") return true;
			if (str == "no" || str == "No") return false;
			int val = atoi(str);
			if (val == 0) return false;
			return true;
		}
		public static int atoi (string str, int defaultValue)
			{
			if (str == "")
				return defaultValue;
			try
				{
				// Convert.ToInt32 accepts only whole numbers, so "3.5" falls back to the default.
				return Convert.ToInt32 (str, formatInfo);
				}
			catch (Exception)
				{
				return defaultValue;
				}
			}

		public static byte[] stringToBytes(string str)
			{
			var encoding = new System.Text.UTF8Encoding();
			return encoding.GetBytes(str);
			}
			public static string bytesToString(byte[] data)
			{
			return  Encoding.UTF8.GetString (data, 0, data.Length);
			}

		/// <summary>
		/// A single instance shared by every random helper, created when the class initializes.
		/// </summary>
		static Random rndNumber = new Random ();

		/// <summary>
		/// Returns an absolute value.
		/// </summary>
		public static int abs(int value)
		{
			if (value < 0) return -value;
			return value;
		}
	
		/// <summary>
		/// Random number in 0..RAND_MAX
		/// </summary>
		public static int rand()
			{
			// Random.Next yields a non-negative int below int.MaxValue.
			return rndNumber.Next ();
			}


		/// <summary>
		/// Returns int random number between v1 and v2
		/// </summary>
		/// <param name="v1">First number</param>
		/// <param name="v2">Second number</param>
		public static int randBetween(int v1, int v2)
			{
			float rand = fRand ();
			// The scaled value is truncated toward zero: with v1 = 0, v2 = 100 and a draw of
			// 0.257, the result is 25.
			return (int)(v1 + (v2 - v1) * rand);
			}

		/// <summary>
		/// Random float in 0..1 (included?)
		/// </summary>
		public static float fRand()
			{
			return (float) (rndNumber.NextDouble ());
			}


		/// <summary>
		/// Random float beteen min and max
		/// </summary>
		/// <param name="min">First number</param>
		/// <param name="max">Second number</param>
		public static float fRandBetween(float min,float max)
			{
			float rand = fRand ();
			return min + rand * (max - min);
			}

		/// <summary>
		/// Random bool value.
		/// </summary>
		public static bool randBool()
		{
			float rand = fRand ();
			return rand < 0.5f;
		}

		/// <summary>
		/// Returns the specified chance.
		/// </summary>
		/// <param name="percentatgeProbabilitats">Chance percentage: Value betweeno 0 and 100</param>
		public static bool chance(int  percentatgeProbabilitats)
		{
			// Compares a draw from randBetween(0, 100) with the percentage, so chance(30) holds
			// for draws 0 to 29, roughly 30% of calls.
			return  randBetween( 0, 100 ) < percentatgeProbabilitats;
		}


		public static ushort htons (ushort val)
			{
			// Returns its argument unchanged; no byte-order conversion takes place.
			return val;
			}

		public static int htonl (int val)
			{
			return val;
			}

		public static string removeExtension(string filename)
			{
			// Cuts at the last dot only, so "a.tar.gz" becomes "a.tar"; a name without a dot comes
			// back unchanged.
			int n = filename.LastIndexOf ('.');
			if (n != -1)
				return filename.Substring (0, n);
			return filename;
			}

		public static void unused(object o)
			{
			}

		public static void sleep(int milis)
		{
			// Blocks the calling thread until the delay task completes.
			Task.Delay (milis).Wait ();
		}
		public static void yield()
		{
			 System.Threading.Thread.Yield ();
		}
	}

}

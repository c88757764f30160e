using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using XBOX = Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MemBlockRef = System.Collections.Generic.List<byte>;
using TordeNo;
using TordeNo.Networking;

namespace Snippets
{
	internal static class Tools
	{
		static int asyncMessageBoxes = 0;

		static bool exitAlreadyBeingForced = false;

		static void asyncMessageBoxCallback(IAsyncResult r)
		{
			if (r.IsCompleted) // not really needed
				asyncMessageBoxes--;
		}

		public static void asyncMessageBox(string title, string message)
		{
		}

		public static void asyncMessageQuestion(string title, string message, string option1, string option2, AsyncCallback callbackFunc, object userObject = null)
		{
		}

		public static Texture2D safeLoadTexture2D(string fn)
		{
			try
			{
				return g.Content.Load<Texture2D>(fn);
			}
			catch { } // IGNORE ERROR
            try
            {
                Texture2D rval = g.Content.Load<Texture2D>(fn);
                NetSend.debugLog(-1, "Warning: Error loading texture " + fn + " but loaded on second try", "DEBUG_LOG");
                return rval;
            }
            catch // ERROR: second chance failed
            {
                NetSend.debugLog(-1, "Warning: Error loading texture " + fn, "DEBUG_LOG");
            }
			try
			{
				return new Texture2D(g.GraphicsDevice, 32, 32);
			}
			catch // ERROR: fail to create dummy texture
			{
				fatalError("Error creating dummy texture as a last resort: " + fn);
				return null;
			}
		}

		public static Texture2D safeLoadFromStream(MemoryStream ms)
		{
			try
			{
				return Texture2D.FromStream(g.GraphicsDevice, ms);
			}
			catch
			{
				return new Texture2D(g.GraphicsDevice, 32, 32);
			}
		}

		public static Texture2D safeLoadRawTexture2D (string fn)
		{
			try
			{
				MemoryStream ms = FileIO.readContentFile (fn);
				return Texture2D.FromStream (g.GraphicsDevice, ms);
			}
			catch { } // IGNORE ERROR
			try
			{
				MemoryStream ms = FileIO.readContentFile (fn);
				Texture2D rval = Texture2D.FromStream (g.GraphicsDevice, ms);
                NetSend.debugLog(-1, "Warning: Error loading raw texture " + fn + " but loaded on second try", "DEBUG_LOG");
                return rval;
            }
            catch // ERROR: second chance failed
            {
                NetSend.debugLog(-1, "Warning: Error loading texture " + fn, "DEBUG_LOG");
                return new Texture2D(g.GraphicsDevice, 32, 32);
            }
        }


		public static SoundEffect safeLoadSoundEffect(string fn)
		{
			try
			{
				return g.Content.Load<SoundEffect>(fn);
			}
			catch { } // IGNORE ERROR
            try
            {
                SoundEffect rval = g.Content.Load<SoundEffect>(fn);
                NetSend.debugLog(-1, "Warning: Error loading sfx " + fn + " but loaded on second try", "DEBUG_LOG");
                return rval;
            }
            catch // ERROR: second chance failed
            {
                NetSend.debugLog(-1, "Warning: Error loading sfx " + fn, "DEBUG_LOG");
                return null;
            }
        }

		public static Model safeLoadModel(string fn)
		{
			try
			{
				return g.Content.Load<Model>(fn);
			}
			catch { } // IGNORE ERROR
            try
            {
                Model rval = g.Content.Load<Model>(fn);
                NetSend.debugLog(-1, "Warning: Error loading model " + fn + " but loaded on second try", "DEBUG_LOG");
                return rval;
            }
            catch (System.Exception) // ERROR: second chance failed
            {
                return null;
            }
        }

		public static Song safeLoadSong(string fn)
		{
			if (fn == null)
			{
				return null;
			}
			try
			{
				return g.Content.Load<Song>(fn);
			}
			catch (System.Exception e) 
			{ 
				cpp.unused(e); 
			} // IGNORE ERROR
            try
            {
                Song rval = g.Content.Load<Song>(fn);
                NetSend.debugLog(-1, "Warning: Error loading song " + fn + " but loaded on second try", "DEBUG_LOG");
                return rval;
            }
            catch (System.Exception e) // ERROR: second chance failed
            {
                forceExit("Error loading song " + fn, e);
                return null;
            }
        }

		public static bool gameHasMediaPlayerControl()
		{
			try
			{
				return MediaPlayer.GameHasControl;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The min value.</param>
		/// <param name="max">The max value.</param>
		/// <returns></returns>
		public static float clampF(float value, float min, float max)
		{ 
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="min">The min value.</param>
		/// <param name="max">The max value.</param>
		/// <returns></returns>
		public static double clampD(double value, double min, double max)
		{ 
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		/// <summary>
		/// Lerps recklessly between val1 and val2 (not saturating).
		/// </summary>
		/// <returns>The lerp.</returns>
		/// <param name="val1">Val1.</param>
		/// <param name="val2">Val2.</param>
		/// <param name="weigth">Weigth.</param>
		public static float lerp(float val1, float val2, float weigth)
		{
			return val1 + (val2-val1)*weigth;
		}

		/// <summary>
		/// Lerps with saturation - does not allow weight to extrapolate values outside val1 and val2
		/// Warning: Saturation applies only to weight parameter
		/// </summary>
		/// <returns>The with saturation.</returns>
		/// <param name="val1">Val1.</param>
		/// <param name="val2">Val2.</param>
		/// <param name="weigth">Weigth.</param>
		public static float lerpWithSaturation(float val1, float val2, float weigth)
		{
			
			if (weigth < 0)
				weigth = 0;
			if (weigth > 1)
				weigth = 1;
			return val1 + (val2-val1)*weigth;
		}
			
		public static int clamp(int value, int min, int max)
		{ 
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static void swap(ref float x, ref float y)
		{
			float z = x;
			x = y;
			y = z;
		}

		/// <summary>
		/// Calculates a simple 24bits checksum of a (short) string
		/// </summary>
		/// <returns>The checksum.</returns>
		/// <param name="str">String.</param>
		public static int checksum24bits(String str)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes (str);
			int sum = 0;
			for (var i = 0; i < bytes.Length; i++) 
			{
				sum += bytes[i] << (i % 8);

			}
			// Mask it to 24 bits
			return sum & 0xFFFFFF;
		}


		/// <summary>
		/// Hands the address to Android as a view request.
		/// </summary>
		public static void openBrowser(string url)
		{
			g.activity.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url)));
        }

		public static void openMarketplace(string gameID)
		{
			openBrowser("market://details?id=" + gameID);
		}

		public static void openOurGames(int gameID, int onlineID)
		{
            string blob = string.Format("{{gameID}}{0}\r\n{{userID}}{1}\r\n", gameID, onlineID);
			string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(blob));
			string shareURL = string.Format("http://online.example/ourgames/wp.php?data={0}", encoded);
			openBrowser(shareURL);
		}
        
		/// <summary>
		/// Fatals the error.
		/// </summary>
		/// <param name="errorMessage">Error message.</param>
		public static void fatalError(string errorMessage, Exception e = null)
		{
			forceExit(errorMessage, e);
		}

		public static void forceExit(string errorMessage, Exception e = null)
		{
			if (exitAlreadyBeingForced)
				return;
			exitAlreadyBeingForced = true;
			throwErrorOnDebug(errorMessage);
            g.mainFSM.Exit.Invoke();
         }

		public static void throwErrorOnDebug(string errorMessage)
		{
		}

        /// <summary>
        /// Determines whether this app is pinned in the Start page.
        /// </summary>
        /// <returns>true if this instance is app pinned the specified title; otherwise, false.</returns>
        /// <param name="title">Title.</param>
        public static bool isAppPinned(string title)
		{
            return false;
		}

		public static void pinToStart(string title, string backgroundImage = "/Background.png")
		{
		}

		public static void int3()
		{
			#if SILVERLIGHT
			if (Debugger.IsAttached)
				Debugger.Break ();
			#endif
		}

		public static void launchThread(System.Threading.ThreadStart func) 
		{
			System.Threading.Thread thread = new System.Threading.Thread (func);
			thread.Start();
		}

		public static bool isUnsetPlayerName(string playerName)
		{
			if (string.IsNullOrEmpty (playerName))
				return true;

			if (playerName.StartsWith ("user") || playerName.StartsWith ("User"))
				return true;
			if (playerName.StartsWith ("player") || playerName.StartsWith ("Player"))
				return true;

			return false;
		}

		public static string getUserAgent()
		{
			return "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Win64; x64; Trident/6.0)";
		}

		public static string getAnid2FromAnid(string anid)
		{
			return anid;
		}

		public static string removeExtension(string filename)
		{
			string extension = Path.GetExtension (filename);
			if (extension == null)
				return filename;
			return filename.Substring(0, filename.Length - extension.Length);
		}
	}
}

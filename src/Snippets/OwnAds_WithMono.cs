/*
 * Reads ad entries and ordering settings from a KML stream and chooses a banner to show.
 * OwnAdsBase.reloadOwnAdInformation fills banner, small-banner and list-item lists, a rotation
 * order of game IDs and the IDs of games already played. OwnAds feeds it the configuration string
 * from the shared config, or a default content file when that string is empty, then loads each
 * banner's image from content or local storage, or requests a download. getBannerAd picks only
 * banners whose texture has loaded, following the method number read from the stream. The rotation
 * position lives in the shared config, so it carries across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Text;

namespace Snippets
{
	abstract class OwnAdsBase
	{
		public enum AdType
		{
			Banner = 0,
			SmallBanner = 1,
			ItemList = 2,
		}
		/// <summary>
		/// Chooses the strategy in getBannerAd: 1 rotates through the list, 2 takes the first
		/// unplayed game in order, and any other value picks at random.
		/// </summary>
		protected int method;

		protected List<AdElement> bannerList = new List<AdElement>();
		protected List<AdElement> smallBannerList = new List<AdElement>();
		protected List<AdElement> itemList = new List<AdElement>();

		protected List<int> orderList = new List<int>();
		public List<int> gamesPlayed = new List<int>();

		public OwnAdsBase()
		{
		}

		public bool reloadOwnAdInformation(Stream stream)
		{
			string element;
			if (stream == null)
			{
				return false;
			}

			var kml = new KMLReader(stream);
			if (kml == null)
			{
				return false;
			}

			// Only the order and played lists are cleared here; the three ad lists keep entries
			// from earlier loads.
			orderList.Clear();
			gamesPlayed.Clear();
			while (true)
			{
				var status = kml.readHeader(out element);
				if (status == KMLReaderStatus.Eof)
					break;
				if (status != KMLReaderStatus.Ok)
				{
					return false;
				}
				// Element names not handled below are ignored.
				switch (element)
				{
					case "banner":
						{
							kml.skip();
							var ela = new AdElement();

							if (!ela.loadElement(kml, element))
							{
								return false;
							}
							this.bannerList.Add(ela);
						}                       
						break;

					case "smallBanner":
						{
							kml.skip();
							var ela = new AdElement();

							if (!ela.loadElement(kml, element))
							{
								return false;
							}
							this.smallBannerList.Add(ela);
						}
						break;

					case "listItem":
						{
							kml.skip();
							var ela = new AdElement();

							if (!ela.loadElement(kml, element))
							{
								return false;
							}
							this.itemList.Add(ela);
						}
						break;

					case "ownAdOrder":
						{
							var str = kml.readString();
							var array = str.Split(new char[] { ',' });
							for (int i = 0; i < array.Count(); i++)
							{
								// Empty parts, such as after a trailing comma in "3,5,", are
								// skipped.
								if (array[i].Length == 0)
								{
									continue;
								}
								var anInt = cpp.atoi(array[i]);
								// This game's own ID is always left out of the rotation order.
								if (anInt != TordeNo.g.gameID)
								{
									this.orderList.Add(anInt);
								}
							}
						}
						break;

					case "ownAdMethod":
						this.method = kml.readInteger();
						break;

					case "gp": //games played
						{
							var str = kml.readString();
							var array = str.Split(new char[] { ',' });
							for (int i = 0; i < array.Count(); i++)
							{
								var anInt = cpp.atoi(array[i]);
								this.gamesPlayed.Add(anInt);
							}
						}
						break;
				}
			}

			return true;
		}

		public List<AdElement> getItemList()
		{
			return this.itemList;
		}

		/// <summary>
		/// Storing a new string also restarts the rotation at the first ad.
		/// </summary>
		public void setConfigurationString(string str)
		{
			TordeNo.g.cfg.ownAdsConfig.ownAdsString = str;
			TordeNo.g.cfg.ownAdsConfig.currentOwnAd = 0;
		}

	}

	public class OwnAdsConfig
	{
		public string ownAdsString = "";
		/// <summary>
		/// -1 lies outside any list; rotation in getBannerAd resets out-of-range values to 0.
		/// </summary>
		public int currentOwnAd = -1;
	}


	class AdElement
	{
		public int gameID = -1;
		public string gameName = "";
		public string gameDesc = "";
		public string mediaFile = "";
		public string gameLink = "";
		public bool mediaFileExists;
		/// <summary>
		/// Keeps only the text after the last '/', e.g. "ads/img/x.png" maps to
		/// "Content/builtInAds/x.png".
		/// </summary>
		public String mediaFileOnContent
		{
			get
			{
				var fileName = this.mediaFile;
				var idx = fileName.LastIndexOf('/');
				if (idx != -1)
				{
					fileName = fileName.Substring(idx + 1);
				}
				return String.Format("Content/builtInAds/{0}", fileName);
			}
		}

		public Texture2D tex;

		/// <summary>
		/// Reads child headers until the matching closing header, e.g. "/banner". Unknown children
		/// are ignored, and reaching the end of the stream first returns false.
		/// </summary>
		public bool loadElement(KMLReader kml, string elementType)
		{
			var endingString = string.Format("/{0}", elementType);

			string line;
			while (true)
			{
				var kmlstat = kml.readHeader(out line);
				if (kmlstat == KMLReaderStatus.Eof)
				{
					return false;
				}
				if (kmlstat != KMLReaderStatus.Ok)
				{
					return false;
				}
				if (line == endingString)
				{
					kml.skip();
					return true;
				}
				switch (line)
				{
					case "id":
						gameID = kml.readInteger();
						break;

					case "name":
						this.gameName = kml.readString();
						break;

					case "file":
						this.mediaFile = kml.readString();
						break;

					case "desc":
						this.gameDesc = kml.readString();
						break;

					case "link":
						this.gameLink = kml.readString();
						break;
				}
			}
		}

		private bool loadImage(string fn)
		{
			MemoryStream ms;

			if (fn.StartsWith("Content/"))
			{
				ms = FileIO.readContentFile(fn);
			}
			else
			{
				ms = FileIO.readLocalFile(fn);
			}

			if (ms == null)
			{
				return false;
			}
			this.tex = Tools.safeLoadFromStream(ms);
			return true;
		}

		/// <summary>
		/// A copy under Content/builtInAds is preferred over the local path.
		/// </summary>
		public bool loadImage()
		{
			if (FileIO.contentFileExists(this.mediaFileOnContent))
			{
				return this.loadImage(this.mediaFileOnContent);
			}
			if (FileIO.localFileExists(this.mediaFile))
			{
				return this.loadImage(this.mediaFile);
			}

			return false;
		}

		public bool checkMediaExists()
		{
			if (FileIO.contentFileExists(this.mediaFileOnContent))
			{
				return true;
			}
			if (FileIO.localFileExists(this.mediaFile))
			{
				return true;
			}
			return false;
		}
	}

	class OwnAds : OwnAdsBase
	{

		public const int ownAdsVersion = 2;


		private int gameID;

		public OwnAds(int _gameID)
		{
			this.gameID = _gameID;
		}

		public bool reloadOwnAdInformation()
		{
			try
			{
				Stream s;

				var bt = System.Text.Encoding.UTF8.GetBytes(TordeNo.g.cfg.ownAdsConfig.ownAdsString);
				s = new MemoryStream(bt);
				// An empty configuration string falls back to the default file bundled as content.
				if ((s == null) || (bt.Length <= 0))
				{
					s = FileIO.readContentFile("Content/misc/defaultOwnAds.kml");
					if (s == null)
					{
						return false;
					}
				}

				if (!this.reloadOwnAdInformation(s))
				{
					return false;
				}

				// Only banners get their media loaded or requested.
				foreach (var el in this.bannerList)
				{
					this.processMedia(el);
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The running game's own banner is skipped; otherwise a download is requested only when no
		/// stored copy loads.
		/// </summary>
		void processMedia(AdElement element)
		{
			if (element.gameID == this.gameID)
			{
				return;
			}
			if (this.loadMedia(element))
			{
				return;
			}

			this.downloadMedia(element);
		}

		bool loadMedia(AdElement element)
		{

			var fileName = element.mediaFile;
			var idx = fileName.LastIndexOf('/');
			if (idx != -1)
			{
				fileName = fileName.Substring(idx + 1);
			}
			var path = String.Format("Content/builtInAds/{0}", fileName);
			// A failure reading the content copy falls through to the local file of the same bare
			// name.
			try
			{
				var ms = FileIO.readContentFile(path);
				if (ms != null)
				{
					element.tex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, ms);
					return true;
				}
			}
			catch
			{
			}

			path = String.Format(fileName);
			try
			{
				var ms = FileIO.readLocalFile(path);
				if (ms == null)
				{
					return false;
				}
				element.tex = Texture2D.FromStream(TordeNo.g.GraphicsDevice, ms);
				return true;
			}
			catch
			{
			}
			return false;
		}

		bool downloadMedia(AdElement element)
		{
			string urlOrPath;
			// Paths beginning with "http" are used as given; any other name is placed under
			// "/ads/img/". The result is true whatever the request does.
			if (element.mediaFile.StartsWith("http"))
			{
				urlOrPath = element.mediaFile;
			}
			else
			{
				urlOrPath = String.Format("/ads/img/{0}", element.mediaFile);
			}
			TordeNo.Networking.NetSend.downloadFile(urlOrPath);

			return true;
		}

		AdElement getBannerAdByID(int id)
		{
			for (int i = 0; i < this.bannerList.Count(); i++)
			{
				if (bannerList[i].gameID == id)
				{
					return bannerList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the list from a random start and wraps around, e.g. 4 entries starting at 2 try
		/// positions 2, 3, 0, 1; it returns the first banner with a texture, or null if none has
		/// one.
		/// </summary>
		AdElement getRandomBannerAd(List<int> orderList)
		{
			int first = cpp.randBetween(0, orderList.Count());
			for (int i = 0; i < orderList.Count(); i++)
			{
				var s = (i + first) % orderList.Count();
				var idx = orderList[s];
				var ad = this.getBannerAdByID(idx);
				if ((ad != null) && (ad.tex != null))
				{
					return ad;
				}

			}
			return null;
		}

		public bool hasPlayedGame(int ourGameID)
		{
			return gamesPlayed.Contains(ourGameID);
		}

		public AdElement getBannerAd()
		{
			var list = this.bannerList;
			var rest = new List<int>();
			if (list.Count() == 0)
			{
				return null;
			}

			if (this.orderList.Count() == 0)
			{
				return null;
			}

			List<int> newList;
			int result = -1;

			for (int i = 0; i < this.orderList.Count(); i++)
			{
				rest.Add(this.orderList[i]);
			}
			for (int i = 0; i < gamesPlayed.Count(); i++)
			{
				// Remove drops one occurrence per played ID, so rest holds the ordered games not
				// yet played.
				rest.Remove(gamesPlayed[i]);
			}
			if (rest.Count() == 0) //If we have played all games, repeat all of them
			{
				newList = this.orderList;
			}
			else
			{
				newList = rest;
			}
			cpp.fRand();
			switch (this.method)
			{
				case 1: //Vos original 
					{
						// The shared index wraps to 0 when it passes the end, e.g. list size 3 and
						// index 3 picks position 0. A chosen banner without a texture gives null
						// rather than trying the next one.
						if ((TordeNo.g.cfg.ownAdsConfig.currentOwnAd >= newList.Count())
							|| (TordeNo.g.cfg.ownAdsConfig.currentOwnAd < 0))
						{
							TordeNo.g.cfg.ownAdsConfig.currentOwnAd = 0;
						}
						result = newList[TordeNo.g.cfg.ownAdsConfig.currentOwnAd];
						TordeNo.g.cfg.ownAdsConfig.currentOwnAd++;
						var re = this.getBannerAdByID(result);
						if (re == null)
						{
							return null;
						}
						if (re.tex == null)
						{
							return null;
						}
						return re;
					}
				case 2: //vos gameRandomPlayed
					{
						// Scans the full order list, not the filtered one, for the first unplayed
						// game whose banner has a texture; if there is none it falls back to a
						// random pick.
						for (int i = 0; i < this.orderList.Count(); i++)
						{
							var w = this.orderList[i];
							if (!this.hasPlayedGame(w))
							{
								var elem = this.getBannerAdByID(w);
								if (elem != null)
								{
									if (elem.tex != null)
									{
										return elem;
									}
								}
							}
						}
					}
					return getRandomBannerAd(newList);

				default:
					{
						return getRandomBannerAd(newList);

					}
			}
		}
	}
}

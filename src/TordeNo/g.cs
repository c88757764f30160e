/*
 * Holds the game's shared state. GameProgress and GameConfig are the two objects that GameStorage
 * writes field by field to the encrypted settings file and reads back from it. g is a static
 * holder for graphics handles, assets, level and map state, object lists, ad and tracker objects,
 * and the config and progress in use. GameStorage and gt read and write these fields directly, so
 * a value set in one place is seen everywhere. saveData writes g.cfg and g.progress only once
 * loadPassed is true, and loadData may replace both objects, so code should read them through g
 * each time rather than keep its own reference.
 */
using Snippets;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TordeNo
{
	/// <summary>
	/// Serialized by field to the "progress" section of the encrypted settings file.
	/// </summary>
	public class GameProgress
	{
		/// <summary>
		/// Plain ints start at 0. A missing file, or a progress section that fails to deserialize,
		/// makes loadData build a new GameProgress, which puts both counts back at 0.
		/// </summary>
		public int tips;
		public int beatenLevels;
	}
	
	/// <summary>
	/// Serialized by field to the "cfg" section. Renaming or removing fields can change how older
	/// saves load. The initializers are the values used when no save exists.
	/// </summary>
	public class GameConfig
	{
		public float sfxVolume = 0.66f;
		public float musicVolume = 0.66f;
		public bool duckSound = true;
		
		public string playerName = "";
		
		public ControlMethod controlMethod = ControlMethod.InScreenControls;
		public int sensitivity = 2;

		public bool htcFix;
		
		public int onlineID;
		public string advertString ="";
		/// <summary>
		/// Starts with the same literal as g.defaultBingAppID. The two are separate literals, so
		/// editing one leaves the other unchanged.
		/// </summary>
		public string bingAppID = "YOUR_BING_APP_ID";
		public string pubcenterAppID;
		public bool ad0RandomOrder;
		public bool initialAdPause;
		public Snippets.OwnAdsConfig ownAdsConfig = new Snippets.OwnAdsConfig();

		public int logLevel;
		
		public string lastIP = "8.8.8.8";
		
		
		public bool allowInApp = true;
		public int firstInstalledVersion = -1;
		
		public int sessions;
		/// <summary>
		/// The fixed size of 32 limits how many games can be indexed here.
		/// </summary>
		public bool [] playedGame = new bool [ 32 ];
		public bool askedToRate;
		public bool askedToPin;
		public bool ratedUs;
		public int timesAskedToRate;

		public int nextPackageToRemind;
		public string country;
		public string selectedCountry;

		public int gameHints = 3;

		public bool iapLogAll;
		public bool iapLogErrors;
		public int iapAcumulateErrors;
		public bool noAdvertsPurchased;
		/// <summary>
		/// Both lists start empty rather than null on a fresh config, so code holding a default
		/// GameConfig can add to them at once.
		/// </summary>
		public List<int> purchasedLevelList = new List<int>();
		public List<string> llistaComprats = new List<string>();

		public int boughtHints;
		public int giftHints;
		public int minutesPlayed;
	}
	
	class g
	{
		/// <summary>
		/// The same value goes to the OwnAds and MIVENORTracker constructors below, so both get the
		/// same game number.
		/// </summary>
		public const int gameID = 8;
		public const string appGenericName = "duckman";
		public static GraphicsDevice GraphicsDevice;
		public static GraphicsDeviceManager graphics;
		public static ContentManager Content;
		public static SpriteBatch guiSpriteBatch;
		public static SpriteBatch gameSpriteBatch;
		
		/// <summary>
		/// These match the initial bingAppID and advertString of GameConfig, so a fresh config
		/// compares equal to them.
		/// </summary>
		public const string defaultBingAppID = "YOUR_BING_APP_ID";
		public const string defaultAdvertString = "";
		
		
		public static int guiWidth;
		public static int guiHeight;
		public static int gameWidth;
		public static int gameHeight;
				
		public static int screenWidth;
		public static int screenHeight;
		
		public static MainFSM mainFSM = null;
		public static GameClass game = null;
		public static bool exitMode = false;
		public static string anonymousUserId = "du0001";
		
		public static AdvertManager3 dorrarenAdvertManager = null;
		public static OwnAds ownAds = new OwnAds( gameID );
		public static InAppWrapper inAppManager = new InAppWrapper();
		public const int KickDistance = 1536;
		
		
		public static bool backPressed = false;
		/// <summary>
		/// Set once loading has finished. Until then saveData does nothing.
		/// </summary>
		public static bool loadPassed = false;
		public static string androidApplicationKey = 
"YOUR_GOOGLE_PLAY_LICENSE_KEY";
		public static string androidPackageName = "elvolix.superduck";
		/// <summary>
		/// gt.stringToPixPerFrame divides by this value, so its results are per-frame speeds only
		/// at this rate. For example, 30 here would turn an input of 60 into 512 instead of 256.
		/// </summary>
		public const int FRAMERATE = 60;
		public static bool deactivated = false;
		public static DateTime appStartTime = DateTime.Now;
		public static int lastUpdateTime = 0;
		public static TordeNoTime tordeNoTime = new TordeNoTime();
		
		public static GenericMenuManager menuManager = new GenericMenuManager();
		
		/// <summary>
		/// log keeps this list at 16 lines or fewer. Code that adds to the list directly bypasses
		/// that limit.
		/// </summary>
		public static List<string> logText = new List<string>();
		
		/// <summary>
		/// These defaults are in use until GameStorage.loadData runs. A missing or unreadable file
		/// keeps this cfg but replaces progress. A section that fails to deserialize is replaced
		/// with a new default object, so loading leaves neither field null.
		/// </summary>
		public static GameConfig cfg= new GameConfig();
		public static GameProgress progress = new GameProgress();
		
		public static int percentageLoaded;

		public static PlayerIndex controllingPlayer = 0;
		public static bool isSetControllingPlayer = false;
		public static FSMStatus status = FSMStatus.FSM_FIRST_LOAD;

		public static bool keyboardPresent;
		public static bool touchPresent;

		public static AndroidGameActivity activity;
		public static Android.Content.Res.AssetManager AndroidAssets;
		public static string packageVersion;
		
		/// <summary>
		/// Static initializers run the first time g is touched. packageVersion is still null when
		/// googleTracker is built, because it is assigned only later.
		/// </summary>
		public static MIVENORTracker mivenorTracker = 
			new MIVENORTracker(
			    -99,
				(int) PlatformInfo.getPlatform(),
				gameID,
				XNAMain.gameVersion.ToString(),
				PreInitialization.isAppExiting );
		/// <summary>
		/// Field initializers run in the order they are written, so mivenorTracker is built before
		/// this one. MainFSM.getGoogleTrackerID is called during that same initialization.
		/// </summary>
		public static GoogleTracker googleTracker =
			new GoogleTracker(
			    MainFSM.getGoogleTrackerID(),
		        appGenericName,
			    packageVersion,
				PreInitialization.isAppExiting );
		
		
		//----------------------- gamerun
		public static GraphicsDevice device;
		
		/// <summary>
		/// This object is created here and stays separate from gameObjectList.
		/// </summary>
		public static GameObject krusty = new GameObject();
		
		/// <summary>
		/// Every object searched by position or removed by type in gt lives here.
		/// </summary>
		public static List<GameObject> gameObjectList = new List<GameObject>();
		public static List<GameObject> duckList = new List<GameObject>();
		public static List<RatHole> ratHole = new List<RatHole>();
		
		public static List<GameObject> shopObjectList = new List<GameObject>();
		
		public static bool noAlphaTextures = false;
		
		public static GameTime xnaGameTime;
		
		
		/// <summary>
		/// buscaInfoGenericWall searches this field's bitmap list, not the map passed to
		/// fixMapLayers. g.map must therefore already hold that map, or the info fields will
		/// describe a different map.
		/// </summary>
		public static TileMap map;
		public static List<LayerBatcher> optimizedLayerList;
		
		public static bool shopMode = false;
		public static Vector2 cameraPos;
		public static int levelIniX;
		public static int levelIniY;
		
		public static bool endingLevel = false;
		public static bool gameOver = false;
		public static float fadeout = 255;
		public static bool pauseMode = false;
	
		public static int currentLevel;
		
		public static int currentWorld;
		public static int currentSubLevel;
		public static float zoom = 2.0f;

		
		public static int currentRats;

		
		public static MacroSpriteBatch mspMan = new MacroSpriteBatch();
		
		
		public static int nBombsExplodedThisLevel;
		/// <summary>
		/// Chance in a level, restarted with each level so a replay meets the same numbers.
		/// </summary>
		public static DeterministicRandom random = new DeterministicRandom();
		
		public static GameObject ratEndHole = new GameObject();
		public static int currentHole = 0;
		
		public static ExplosionableTileSprite[] explosionableTileArray = null;
		public static int explosionableBaseLayer;
		public static float explosionCameraShakeAmplitude;
		
		public static Animation2D krustyAnimation;
		public static Animation2D ratAnimation;
		
		public static Animation2D objects1Anim;
		public static Animation2D objects2Anim;
		public static Animation2D objects3Anim;
		
		public static PlayerControl keyb = new PlayerControl();
		public static VirtualPad virtualPad = new VirtualPad();
		
		public static int currentLevelMilis;
		/// <summary>
		/// getObjectsMSP tests isEgypt before isIceland and otherwise returns objects1Anim, so with
		/// both flags set it picks objects2Anim. buscaInfoGenericWall requires the digit of each
		/// set flag in the bitmap name. For example, with only isEgypt set, only a name containing
		/// "02" matches.
		/// </summary>
		public static bool isSpaceship;
		public static bool isEgypt;
		public static bool isIceland;
		
		/// <summary>
		/// Set by fixMapLayers after each map load. A value of -1 means no matching tile was found.
		/// </summary>
		public static int infoTuberiaBmp;
		public static int infoTuberiaIndex;
		public static int infoLauncherBmp;
		public static int infoLauncherIndex;
		public static int infoDoorBmp;
		public static int infoDoorGeneratorIndex;
		public static int infoDoorSwitchIndex;
		public static int ratsOut;
		public static bool allRatsOut;
		
		public static int nLevelDucks;
		
		public static int money;
		public static int showMoneyTimeRemaining;
		public static int shopStatus;
		
		public static class img
		{
			public static Texture2D miscButtons;
			public static Texture2D earth;
			public static Texture2D egypt;
			public static Texture2D backgroundMenuImage;
			public static Texture2D spritesAlone;
		}
		
		public static class sfx
		{
			public static SoundEffect soundQuack;
			public static SoundEffect soundBombCountdown;
			public static SoundEffect switchOffDoor;
			public static SoundEffect soundGrabDrop;
			public static SoundEffect soundDoor;
			public static SoundEffect soundExplosion1;
			public static SoundEffect soundStone1;
			public static SoundEffect soundDoor2;
			public static SoundEffect soundStepEgypt1;
			public static SoundEffect soundStepEgypt2;
			public static SoundEffect soundFallEgypt;
			public static SoundEffect soundStepMetal1;
			public static SoundEffect soundStepMetal2;
			public static SoundEffect soundFallMetal;
			public static SoundEffect soundStepIce1;
			public static SoundEffect soundStepIce2;
			public static SoundEffect soundFallIce;
			public static SoundEffect soundDucks1;
			public static SoundEffect coin;
			public static SoundEffect getHit;
			public static SoundEffect transport;
			public static SoundEffect menuSelect;
			public static SoundEffect menuBack;
			public static SoundEffectInstance duckSoundInstance;
		}
		
		public static class ui
		{
			public static Texture2D mainMenuContainer;
			public static Texture2D mainMenuButton;
			public static Texture2D backButton;
			
			public static Texture2D header;
			public static Texture2D worldButton;
			public static Texture2D levelButton;
			
			public static Texture2D levelLock;
			
			public static Texture2D thumbContainer;
			
			public static Texture2D optionsContainer;
			public static Texture2D optionsMenuSeparator;
			public static Texture2D optionsButton;
			public static Texture2D optionsLongButton;
			
			public static Texture2D creditsContainer;
		}
		
		public static Song currentSong = null;
		
		public static KFont2 ingameFont = null;
		public static KFont2 adiFont = null;
		public static KFont2 raldarenFont = null;
		
		/// <summary>
		/// Returns guiSpriteBatch, so drawing through this property never reaches gameSpriteBatch,
		/// and the property is null until guiSpriteBatch is assigned.
		/// </summary>
		public static SpriteBatch spriteBatch
		{
			get
			{
				return guiSpriteBatch;
			}
		}

		public static bool showMessagePinToRemoveAds = false;
		public static bool gamePinned = false;
		
		/// <summary>
		/// Reads g.cfg on every call, so it follows the config that loadData last set rather than
		/// the one present at startup.
		/// </summary>
		public static bool advertsShown
		{
			// Ads show only when they were not bought and the game is not pinned.
			get { return (g.cfg.noAdvertsPurchased == false) && (gamePinned == false); }
		}
		
		/// <summary>
		/// Keeps only the 16 most recent lines, dropping the oldest first.
		/// </summary>
		public static void log( string str )
		{
			// Adding a 17th line makes Count 17, so index 0 is removed and the last 16 remain.
			// Only one line is dropped per call, so a list made longer by direct additions shrinks
			// by just one line each time.
			logText.Add( str );
			if (logText.Count() > 16)
				logText.RemoveAt( 0 );
		}
		
		/// <summary>
		/// Returns ingameFont itself, so it is null until ingameFont is set and follows any later
		/// change to it.
		/// </summary>
		public static KFont2 defaultFont
		{
			get
			{
				return ingameFont;
			}
		}
	}	
}

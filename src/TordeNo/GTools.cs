using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Game-wide helpers: the two sprite batches, level locks, hints and purchases.
	/// </summary>
	static class GTools
	{
		/// <summary>
		/// Hints a bought pack adds; the packs are the products hints.0, hints.1, ...
		/// </summary>
		const int HINTS_PER_PACK = 10;
		public const string PRODUCT_NO_ADS = "noads";
		public static readonly List<string> productIDs = new List<string> { PRODUCT_NO_ADS, "hints.0", "hints.1", "hints.2" };

		/// <summary>
		/// GUI coordinates (guiWidth x guiHeight) are scaled to the screen; the caller ends the batch.
		/// </summary>
		public static void beginGuiSpriteBatch()
		{
			g.guiSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null, null,
				Matrix.CreateScale((float)g.screenWidth / g.guiWidth, (float)g.screenHeight / g.guiHeight, 1f));
		}

		/// <summary>
		/// The game batch applies the zoom itself, so callers draw in unzoomed game pixels relative
		/// to the camera; a null rasterizer state means no culling and no scissor.
		/// </summary>
		public static void beginGameSpriteBatch(RasterizerState rasterizerState)
		{
			float scale = g.zoom * g.screenWidth / g.gameWidth;
			g.gameSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None,
				rasterizerState ?? RasterizerState.CullNone, null, Matrix.CreateScale(scale, scale, 1f));
		}

		/// <summary>
		/// Levels are numbered world*8+sub-level; one is open once every level before it is beaten.
		/// </summary>
		public static bool isLevelLocked(int world, int subLevel)
		{
			return world * 8 + subLevel > g.progress.beatenLevels;
		}

		/// <summary>
		/// Free, bought and gifted hints, less one per level solution already bought; over 1000
		/// counts as unlimited.
		/// </summary>
		public static int getRemainingHints()
		{
			return g.cfg.gameHints + g.cfg.boughtHints + g.cfg.giftHints - g.cfg.purchasedLevelList.Count;
		}

		public static bool isLevelSolutionPurchased(int level)
		{
			return g.cfg.purchasedLevelList.Contains(level);
		}

		/// <summary>
		/// Spends one hint on the level's solution, once per level.
		/// </summary>
		public static void purchaseLevelSolution(int level)
		{
			if (isLevelSolutionPurchased(level) || getRemainingHints() <= 0)
				return;
			g.cfg.purchasedLevelList.Add(level);
			GameStorage.saveData();
		}

		public static void rateGame(string packageName)
		{
			Tools.openMarketplace(packageName);
			g.cfg.ratedUs = true;
			g.cfg.askedToRate = true;
			GameStorage.saveData();
		}

		/// <summary>
		/// Applies, once each, the products the billing service confirms as paid: ad removal or a
		/// pack of hints. The applied ones are kept in the settings, so they survive a restart.
		/// </summary>
		public static void checkPurchases()
		{
			foreach (string id in productIDs)
			{
				if (!g.inAppManager.isPurchased(id) || g.cfg.llistaComprats.Contains(id))
					continue;
				g.cfg.llistaComprats.Add(id);
				if (id == PRODUCT_NO_ADS)
				{
					g.cfg.noAdvertsPurchased = true;
					Activity1.removeAdvertControl();
				}
				else
					g.cfg.boughtHints += HINTS_PER_PACK;
				GameStorage.saveData();
			}
		}
	}
}

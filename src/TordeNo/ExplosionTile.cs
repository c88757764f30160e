/*
 * Plain data record with public fields x, y, iniMili and explosionStatus, and no behaviour of its
 * own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace TordeNo
{
	class ExplosionTile
	{
		public int x;
		public int y;
		public int iniMili;
		public int explosionStatus;
	}
}

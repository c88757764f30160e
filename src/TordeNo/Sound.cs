using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace TordeNo
{
	/// <summary>
	/// Sound effects, scaled by the SFX volume of the settings; a missing effect stays silent.
	/// </summary>
	static class Sound
	{
		public static void playSfx(SoundEffect sfx, float volume = 1f)
		{
			float v = volume * g.cfg.sfxVolume;
			if (sfx == null || v <= 0)
				return;
			try
			{
				sfx.Play(Math.Min(v, 1f), 0f, 0f);
			}
			catch (InstancePlayLimitException)
			{
				// Every voice is busy: this sound is dropped.
			}
		}

		/// <summary>
		/// The looping duck sound follows the nearness of the ducks (0..1); it is silent when the
		/// duck sound is turned off in the options.
		/// </summary>
		public static void changeDuckVolume(float volume)
		{
			if (g.sfx.soundDucks1 == null)
				return;
			if (g.sfx.duckSoundInstance == null)
			{
				g.sfx.duckSoundInstance = g.sfx.soundDucks1.CreateInstance();
				g.sfx.duckSoundInstance.IsLooped = true;
			}
			float v = g.cfg.duckSound ? Math.Min(volume * g.cfg.sfxVolume, 1f) : 0f;
			g.sfx.duckSoundInstance.Volume = v;
			if (v <= 0)
				stopDuckSound();
			else if (g.sfx.duckSoundInstance.State != SoundState.Playing)
			{
				try
				{
					g.sfx.duckSoundInstance.Play();
				}
				catch (InstancePlayLimitException)
				{
					// Every voice is busy: the duck sound starts on a later frame.
				}
			}
		}

		public static void stopDuckSound()
		{
			if (g.sfx.duckSoundInstance != null)
				g.sfx.duckSoundInstance.Stop();
		}
	}

	/// <summary>
	/// The game's song plays, repeating, in the menus and in the levels at the music volume.
	/// </summary>
	static class Music
	{
		public static void changeSongVolume()
		{
			MediaPlayer.Volume = g.cfg.musicVolume;
		}

		public static void playCurrentSong()
		{
			changeSongVolume();
			if (g.currentSong == null || MediaPlayer.State == MediaState.Playing)
				return;
			MediaPlayer.IsRepeating = true;
			MediaPlayer.Play(g.currentSong);
		}
	}
}

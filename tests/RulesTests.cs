/*
 * Checks rules that frame timing, fonts, sound, level locks, the KML writer and the trackers
 * depend on, mostly after GameDriver.boot() fills the shared g globals. These tests change shared
 * state such as font scale and cfg volumes, which carries into later tests.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Snippets;
using TordeNo;
using Xunit;

/// <summary>
/// Rules the jobs rest on: time, text, sound, locks, the trackers' user and the save file's writer.
/// </summary>
public class RulesTests
{
	[Fact]
	public void aLongFrameCountsItsWholeLength()
	{
		TordeNoTime t = new TordeNoTime();
		// A 1200 ms frame is counted in full, not cut to a second.
		t.getDataFromTimespans(TimeSpan.FromMilliseconds(1200), TimeSpan.FromSeconds(5));
		Assert.Equal(1200, t.milisThisFrame);
	}

	[Fact]
	public void textTakesTheScaleSetAndLetterSpacingWidensIt()
	{
		GameDriver.boot();
		KFont2 font = g.adiFont;
		font.setScale(1f);
		int full = font.getTextWidth("WORLD", PrintFlags.None);
		font.setScale(.5f);
		Assert.InRange(font.getTextWidth("WORLD", PrintFlags.Centered), full / 2 - 1, full / 2 + 1);
		// At half scale, letter spacing adds 11 to 13 pixels across the five letters.
		Assert.InRange(font.getTextWidth("WORLD", PrintFlags.LetterSpacing) - font.getTextWidth("WORLD", PrintFlags.None), 11, 13);
		g.guiSpriteBatch.Begin();
		// print returns its advance, which matches the half-scale width.
		int advance = font.print(g.guiSpriteBatch, 0, 0, "WORLD");
		g.guiSpriteBatch.End();
		Assert.InRange(advance, full / 2 - 1, full / 2 + 1);
	}

	[Fact]
	public void theDuckSoundFollowsItsOptionAndTheSfxVolume()
	{
		GameDriver.boot();
		g.cfg.sfxVolume = .5f;
		g.cfg.duckSound = true;
		Sound.changeDuckVolume(.8f);
		// The volume is sfxVolume times the factor: .5 × .8 = .4.
		Assert.Equal(.4f, g.sfx.duckSoundInstance.Volume);
		g.cfg.duckSound = false;
		Sound.changeDuckVolume(1f);
		// With the option off, the volume is zero and the instance is stopped, whatever the
		// factor.
		Assert.Equal(0f, g.sfx.duckSoundInstance.Volume);
		Assert.Equal(SoundState.Stopped, g.sfx.duckSoundInstance.State);
		g.cfg.duckSound = true;
		Sound.playSfx(null);
		g.cfg.sfxVolume = .66f;
	}

	[Fact]
	public void levelsUnlockInOrderAndNumberFromOne()
	{
		GameDriver.boot();
		g.progress.beatenLevels = 8;
		// With 8 beaten levels, slot 0 of group 1 is open and slot 1 is locked.
		Assert.False(GTools.isLevelLocked(1, 0));
		Assert.True(GTools.isLevelLocked(1, 1));
		Assert.Equal(1, g.mainFSM.getRealLevel(0, 0));
		// This fits group × 8 + slot + 1: 6 × 8 + 7 + 1 = 56.
		Assert.Equal(56, g.mainFSM.getRealLevel(6, 7));
	}

	[Fact]
	public void aBinaryPropertyWrittenToAStreamReportsSuccess()
	{
		Assert.True(new KMLWriter(new System.IO.MemoryStream()).writeBinaryProperty("stackTrace", new byte[] { 1, 2 }));
	}

	[Fact]
	public void theBootGivesTheTrackersTheirUser()
	{
		GameDriver.boot();
		// Reflection reads the tracker's non-public fields to see what boot stored.
		object user = typeof(GoogleTracker).GetField("userID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g.googleTracker);
		Assert.Equal(g.cfg.onlineID, user);
		Assert.Equal(MainFSM.getGoogleTrackerID(), typeof(GoogleTracker).GetField("trackingID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(g.googleTracker));
	}
}

using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Skylight.Audio;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;
using SoundEffect = Skylight.Audio.SoundEffect;

namespace Skylight.Tests
{
	/// <summary>
	/// The shipped XACT banks, played through the game's own MyAudioManager and AudioPlayer.
	/// </summary>
	[Collection("Game")]
	public class AudioTests
	{
		private readonly GameFixture fixture;

		public AudioTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void EveryCuePlaysAndTheVolumeAndPitchCallsApply()
		{
			var player = Singleton<AudioPlayer>.Instance;
			foreach (SoundEffect se in Enum.GetValues<SoundEffect>())
				player.Play(se);
			foreach (Music music in Enum.GetValues<Music>())
				player.Play(music);
			fixture.Step();

			// What the last minute of a stage, the options screen and the end of a stage do.
			player.SetMusicPitch(0.25f);
			player.SetSoundEffectVolume(0.5f);
			player.SetMusicVolume(0.5f);
			fixture.Step();
			player.StopMusic();
			player.SetMusicPitch(0.0f);
			player.SetSoundEffectVolume(1.0f);
			player.SetMusicVolume(1.0f);
			fixture.Step();
		}

		[Fact]
		public void MusicLoopsUntilItsCategoryStopsWhileAnEffectEnds()
		{
			var manager = fixture.Game.Components.OfType<MyAudioManager>().Single();
			Cue music = manager.MusicBank.GetCue(Music.Title.ToString());
			Cue effect = manager.SoundBank.GetCue(SoundEffect.Decide.ToString());
			music.Play();
			effect.Play();

			// Longer than both placeholder waves (about 0.19 s and 0.05 s).
			Thread.Sleep(600);
			fixture.Step();
			Assert.True(music.IsPlaying);
			Assert.True(effect.IsStopped);

			// StopMusic stops the whole category, not only the cue the player started.
			Singleton<AudioPlayer>.Instance.StopMusic();
			fixture.Step();
			Assert.True(music.IsStopped);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The volume the options screen last gave the category (MonoGame keeps it in a private array).</summary>
		private static float Volume(AudioCategory category)
		{
			return GameFixture.Field<float[]>(category, "_volume")[0];
		}

		[Fact]
		public void EveryCuePlaysAndTheVolumeAndStopCallsApplyToTheirCategory()
		{
			var manager = fixture.Game.Components.OfType<MyAudioManager>().Single();
			var active = GameFixture.Field<List<Cue>>(manager.AudioEngine, "ActiveCues");
			var player = Singleton<AudioPlayer>.Instance;
			player.StopMusic();
			fixture.Step();
			var before = active.ToList();

			foreach (SoundEffect se in Enum.GetValues<SoundEffect>())
				player.Play(se);
			foreach (Music music in Enum.GetValues<Music>())
				player.Play(music);
			var started = active.Except(before).Where(cue => cue.IsPlaying).Select(cue => cue.Name).ToHashSet();
			Assert.Superset(Enum.GetNames<SoundEffect>().Concat(Enum.GetNames<Music>()).ToHashSet(), started);

			// What the options screen does with its gauges.
			player.SetSoundEffectVolume(0.25f);
			player.SetMusicVolume(0.5f);
			Assert.Equal((0.25f, 0.5f), (Volume(manager.SoundCategory), Volume(manager.MusicCategory)));

			// StopMusic stops the whole music category, not only the cue the player started last.
			player.StopMusic();
			fixture.Step();
			Assert.DoesNotContain(active, cue => cue.IsPlaying && Enum.IsDefined(typeof(Music), cue.Name));

			var profile = fixture.Game.GameProfile;
			player.SetSoundEffectVolume(profile.SoundEffectVolume);
			player.SetMusicVolume(profile.MusicVolume);
		}
	}
}

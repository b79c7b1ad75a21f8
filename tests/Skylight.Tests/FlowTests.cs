using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Skylight.Gameplay;
using Skylight.Screens;
using Skylight.UI;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// The title side of the game run as a user runs it: logo, title, its menu screens, exit,
	/// the keys that work anywhere and the save file. Clicks are at the places the layout data
	/// puts the controls (game coordinates, 800x600).
	/// </summary>
	[Collection("Game")]
	public class FlowTests
	{
		private readonly GameFixture fixture;
		private readonly string saveFile = Path.Combine(SkylightGame.GetPersonalFolderPath(), "savedata.sav");

		public FlowTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private GameScreen Top
		{
			get { return fixture.Screens.LastOrDefault(); }
		}

		private static string TitleState(GameScreen title)
		{
			return GameFixture.Field<StateManager<TitleScreen>>(title, "state").CurrentState.Name;
		}

		/// <summary>Holds the left button down for some frames, as a hand does (9 frames = 150 ms).</summary>
		private void Hold(int x, int y, int frames)
		{
			fixture.Point(x, y);
			fixture.MouseState = new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
			fixture.Step(frames);
			fixture.Point(x, y);
		}

		/// <summary>From a fresh start, the logo clicked away and the title clicked, to the settled menu.</summary>
		private void ToMenu()
		{
			fixture.Game.Reset();
			fixture.Click(400, 300);
			Assert.True(fixture.StepUntil(() => Top is TitleScreen && Top.IsActive));
			fixture.Click(400, 100);
			BackToMenu();
		}

		/// <summary>Waits until the title is alone again, on its menu, with the buttons bounced in.</summary>
		private void BackToMenu()
		{
			Assert.True(fixture.StepUntil(() => fixture.Screens.Length == 1 && Top is TitleScreen && TitleState(Top) == "Main"));
			fixture.Step(70);
		}

		/// <summary>Draws the screens as the game loop does and reads back the 800x600 picture.</summary>
		private Color[] DrawnPixels()
		{
			typeof(SkylightGame).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fixture.Game, new object[] { new GameTime() });
			var pixels = new Color[800 * 600];
			fixture.Game.GraphicsDevice.GetBackBufferData(pixels);
			return pixels;
		}

		/// <summary>Runs the code, then puts back the save file as it was.</summary>
		private void KeepingTheSaveFile(Action action)
		{
			byte[] saved = File.Exists(saveFile) ? File.ReadAllBytes(saveFile) : null;
			try
			{
				action();
			}
			finally
			{
				if (saved == null)
					File.Delete(saveFile);
				else
					File.WriteAllBytes(saveFile, saved);
			}
		}

		[Fact]
		public void TheLogoLeadsToTheTitleWhereIdleShowsTheStoryAndAClickStarts()
		{
			fixture.Game.Reset();
			Assert.IsType<LogoScreen>(Top);
			Assert.True(fixture.StepUntil(() => Top is TitleScreen, 300));

			Assert.True(fixture.StepUntil(() => Top is StoryDemoScreen, 700));
			Hold(400, 300, 9);
			Assert.True(fixture.StepUntil(() => Top is TitleScreen));
			Assert.Equal("ClickToStart", TitleState(Top));

			fixture.Click(400, 100);
			Assert.Equal("Main", TitleState(Top));
		}

		[Fact]
		public void RankingSwitchesDifficultyTabsAndBackReturnsToTheMenu()
		{
			ToMenu();
			fixture.Click(400, 330);
			Assert.True(fixture.StepUntil(() => Top is RankingScreen && Top.ScreenState == ScreenState.Shown));

			fixture.Click(270, 575);
			var tab = typeof(RankingScreen).GetNestedType("DifficultyTab", BindingFlags.NonPublic);
			Assert.Equal(Difficulty.Hard, tab.GetProperty("CurrentDifficulty").GetValue(null));

			fixture.Click(690, 545);
			BackToMenu();
		}

		[Fact]
		public void OptionsGaugesAreSavedWithTheProfileAndReadBackAtTheNextStart()
		{
			var profile = fixture.Game.GameProfile;
			float music = profile.MusicVolume, se = profile.SoundEffectVolume;
			KeepingTheSaveFile(() =>
			{
				ToMenu();
				fixture.Click(400, 390);
				Assert.True(fixture.StepUntil(() => Top is OptionsScreen && Top.ScreenState == ScreenState.Shown));
				fixture.Step(20);
				// A quarter along the music gauge (x 300..600), three quarters along the sound-effect one.
				fixture.Click(375, 212);
				fixture.Click(525, 312);
				fixture.Click(690, 545);
				BackToMenu();

				var next = new GameProfile();
				Assert.True(next.Load());
				Assert.Equal(0.25, next.MusicVolume, 3);
				Assert.Equal(0.75, next.SoundEffectVolume, 3);
			});
			profile.MusicVolume = music;
			profile.SoundEffectVolume = se;
		}

		[Fact]
		public void TheManualTurnsOnePagePerClickAndEscapeReturnsToTheMenu()
		{
			ToMenu();
			fixture.Click(400, 450);
			Assert.True(fixture.StepUntil(() => Top is ManualScreen && Top.ScreenState == ScreenState.Shown));

			Hold(400, 300, 9);
			Hold(400, 300, 9);
			Assert.Equal(2, GameFixture.Field<int>(Top, "pageNo"));

			fixture.Press(Keys.Escape);
			BackToMenu();
		}

		[Fact]
		public void AMenuButtonIsDrawnOverItsHitArea()
		{
			ToMenu();
			var play = GameFixture.Field<UIButton[]>(Top, "buttons")[0];
			var pixels = DrawnPixels();

			// At rest the button is drawn at its minimum scale, the size of its hit area.
			var hit = play.Bounds;
			Color button = pixels[hit.Center.Y * 800 + hit.Center.X];
			Assert.Equal(new[] { button, button }, new[] { pixels[hit.Top * 800 + hit.Left], pixels[(hit.Bottom - 1) * 800 + hit.Right - 1] });
			Assert.NotEqual(button, pixels[(hit.Bottom - 1) * 800 + hit.Right]);
		}

		[Fact]
		public void ExitSavesTheProfileAndEndsTheProgram()
		{
			bool ended = false;
			// Cancelled, so the game the other tests share goes on.
			EventHandler<ExitingEventArgs> exiting = (sender, e) => { ended = true; e.Cancel = true; };
			KeepingTheSaveFile(() =>
			{
				fixture.Game.Exiting += exiting;
				try
				{
					ToMenu();
					File.Delete(saveFile);
					fixture.Click(400, 510);
					Assert.True(File.Exists(saveFile));
					Assert.True(fixture.StepUntil(() => ended));
					Assert.Equal(0, fixture.Game.ScreenManager.Count);
				}
				finally
				{
					fixture.Game.Reset();
					fixture.Game.Exiting -= exiting;
				}
			});
		}

		[Fact]
		public void F1TogglesFullScreenPrintScreenSavesNumberedPicturesAndTheTrialMarkIsDrawn()
		{
			fixture.Game.Reset();
			fixture.Click(400, 300);
			Assert.True(fixture.StepUntil(() => Top is TitleScreen && Top.ScreenState == ScreenState.Shown));

			var graphics = (GraphicsDeviceManager)fixture.Game.Services.GetService(typeof(IGraphicsDeviceManager));
			fixture.Press(Keys.F1);
			Assert.True(graphics.IsFullScreen);
			fixture.Press(Keys.F1);
			Assert.False(graphics.IsFullScreen);

			// ScreenCaptureComponent reads the keyboard device itself: the key goes into MonoGame's key list.
			foreach (var file in Directory.GetFiles(".", "SC-*.png"))
				File.Delete(file);
			var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			for (int i = 0; i < 2; i++)
			{
				keys.Add(Keys.PrintScreen);
				fixture.Step(3);
				keys.Remove(Keys.PrintScreen);
				fixture.Step();
			}
			var pictures = Directory.GetFiles(".", "SC-*.png").Select(Path.GetFileName).OrderBy(name => name).ToArray();
			Array.ForEach(pictures, File.Delete);
			Assert.Equal(new[] { "SC-0000.png", "SC-0001.png" }, pictures);

			// The 128x32 mark sits 8 px in from the bottom-right corner, over the title picture.
			Assert.True(fixture.Game.IsTrial);
			var pixels = DrawnPixels();
			Color title = pixels[550 * 800 + 700], mark = pixels[575 * 800 + 700], margin = pixels[575 * 800 + 796];
			Assert.Equal(title, margin);
			Assert.NotEqual(title, mark);
		}

		[Fact]
		public void ADamagedSaveFileShowsItsErrorThenTheLogoWhileAFailedSaveOnlyShowsItsOwn()
		{
			KeepingTheSaveFile(() =>
			{
				File.WriteAllBytes(saveFile, new byte[] { 0x12, 0x34, 0x56, 0x78 });
				foreach (var screen in fixture.Screens)
					fixture.Game.ScreenManager.RemoveScreen(screen);

				// What SkylightGame.Initialize does at start.
				var profile = new GameProfile();
				Assert.False(profile.Load());
				fixture.Step(60);
				Assert.IsType<ErrorMessageScreen>(Assert.Single(fixture.Screens));

				fixture.Click(400, 300);
				var logo = Assert.IsType<LogoScreen>(Assert.Single(fixture.Screens));

				// A folder in the save file's place makes the write fail.
				File.Delete(saveFile);
				Directory.CreateDirectory(saveFile);
				try { Assert.False(fixture.Game.GameProfile.Save()); }
				finally { Directory.Delete(saveFile); }
				fixture.Step(10);
				Assert.IsType<ErrorMessageScreen>(Top);
				fixture.Click(400, 300);
				Assert.True(fixture.StepUntil(() => !(Top is ErrorMessageScreen), 60));
				Assert.Same(logo, Assert.Single(fixture.Screens));
			});
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Skylight.Gameplay;
using Skylight.Gameplay.Backgrounds;
using Skylight.Runtime;
using Valnebex.Xna.Toolkit.Archive;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// ArchiveManager's lookup rules, on Data.bin beside the tests and on a zip of the test's own.
	/// </summary>
	public class ArchiveTests
	{
		private static byte[] Read(ArchiveManager archive, string path)
		{
			using (var stream = archive.OpenStream(path))
			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return copy.ToArray();
			}
		}

		[Fact]
		public void NamesMatchWithoutRegardToCaseSeparatorOrRootSlash()
		{
			var archive = new ArchiveManager("Data.bin") { AccessMode = ArchiveAccessMode.Keep };
			var bytes = Read(archive, "Content/Gameplay/InitialRankingNormal.xnb");

			Assert.Equal(bytes, Read(archive, "content\\GAMEPLAY\\initialrankingnormal.XNB"));
			Assert.Equal(bytes, Read(archive, "Content/Gameplay/" + "/" + "InitialRankingNormal.xnb"));
		}

		[Fact]
		public void MissingEntryThrows()
		{
			var archive = new ArchiveManager("Data.bin") { AccessMode = ArchiveAccessMode.Keep };
			Assert.Throws<FileNotFoundException>(() => archive.OpenStream("Content/Gameplay/NoSuchAsset.xnb"));
		}

		[Fact]
		public void AccessModeOrdersArchiveAndFilesBesideTheProgram()
		{
			// The zip holds an entry named like a file beside the program, with other bytes.
			string zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
			using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
			using (var writer = new StreamWriter(zip.CreateEntry("Skylight.Tests.dll").Open()))
				writer.Write("zip");
			try
			{
				var archive = new ArchiveManager(zipPath) { AccessMode = ArchiveAccessMode.ArchiveFirst };
				Assert.Equal("zip"u8.ToArray(), Read(archive, "skylight.tests.DLL"));

				archive.AccessMode = ArchiveAccessMode.DirectFileFirst;
				Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Skylight.Tests.dll")), Read(archive, "skylight.tests.DLL"));

				archive.AccessMode = ArchiveAccessMode.ArchiveOnly;
				Assert.Throws<FileNotFoundException>(() => archive.OpenStream("Skylight.dll"));
			}
			finally
			{
				File.Delete(zipPath);
			}
		}
	}

	/// <summary>
	/// Every asset of Data.bin, loaded through the content managers and classes that load it in the game.
	/// </summary>
	[Collection("Game")]
	public class ContentTests
	{
		private static readonly Rectangle Screen = new Rectangle(0, 0, 800, 600);

		private readonly GameFixture fixture;

		public ContentTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void CategoryAssetsLoad()
		{
			var gameplay = GlobalContentManager.GetContentManager("Gameplay");
			foreach (var name in new[] { "StageClear", "GameOver", "RescueArrow", "RescueRect", "Hurryup", "StarPeephole",
				"Blocks/BlockTiles", "Blocks/BlockBloom", "Field/Grid", "Particles/Particles", "Particles/Smoke" })
				gameplay.Load<Texture2D>(name);
			foreach (var rank in new[] { "SSS", "SS", "S", "A", "B", "C", "D", "NNN" })
				gameplay.Load<Texture2D>("Ranks/" + rank);
			gameplay.Load<Curve>("Field/BlockBlinkCurve");

			var font = gameplay.Load<SpriteFont>("RankingFont");
			for (char c = ' '; c <= '~'; c++)
				Assert.Contains(c, font.Characters);
			// ScoreDigit has no default character, so measuring throws if one of these is missing.
			Assert.True(gameplay.Load<SpriteFont>("ScoreBoard/ScoreDigit").MeasureString("0123456789:").X > 0);

			foreach (var name in new[] { "Pointer", "PointerStar", "BlockHolder", "BackButton" })
				GlobalContentManager.GetContentManager("UI").Load<Texture2D>(name);
			foreach (var name in new[] { "TextureScroll", "RasterSpiral" })
				GlobalContentManager.GetContentManager("ShaderFX").Load<Effect>(name);
			fixture.Game.Content.Load<Texture2D>("Gameplay/Trial");
		}

		[Fact]
		public void InitialRankingsParseAsTenDescendingRecords()
		{
			var ranking = new RankingData();
			foreach (Difficulty difficulty in Enum.GetValues<Difficulty>())
			{
				int previous = int.MaxValue;
				for (int i = 0; i < RankingData.MaxRecords; i++)
				{
					ranking.GetScoreData(difficulty, i, out string name, out int score, out string rank);
					Assert.NotEmpty(name);
					Assert.NotEmpty(rank);
					Assert.True(score < previous);
					previous = score;
				}
			}
		}

		[Fact]
		public void BlockBoundsFitTheBlockPictures()
		{
			var gameplay = GlobalContentManager.GetContentManager("Gameplay");
			var blocks = Singleton<BlockSprite>.Instance;
			for (var shape = BlockShape.No1; shape <= BlockShape.No11; shape++)
			{
				var texture = gameplay.Load<Texture2D>("Blocks/" + shape);
				var bounds = blocks.GetBlockBounds(shape);
				Assert.Equal(new Rectangle(0, 0, texture.Width, texture.Height), bounds);
				Assert.True(bounds.Width <= 64 && bounds.Height <= 64); // a holder slot
			}
		}

		[Fact]
		public void ActorSpritesLoadThroughSpriteDataReader()
		{
			var database = Singleton<ActorSpriteDatabase>.Instance;
			foreach (ActorClass actorClass in Enum.GetValues<ActorClass>())
				Assert.NotNull(database[actorClass]);
		}

		[Fact]
		public void StageDataLoadsForEveryDifficulty()
		{
			var gameplay = new GameplayManager(null, Difficulty.Normal, 1, 1);
			foreach (Difficulty difficulty in Enum.GetValues<Difficulty>())
				new StageManager(difficulty, gameplay.actorManager);
		}

		[Fact]
		public void BackgroundsLoadTheirAssets()
		{
			for (int stage = 0; stage < 7; stage++)
			{
				var background = BackgroundFactory.Create(stage);
				background.LoadContent();
				background.UnloadContent();
			}
		}

		private ContentManager ScreenContent(string screen)
		{
			return new ArchiveContentManager(fixture.Game.Services, GlobalContentManager.Archive) { RootDirectory = "Content/Screens/" + screen };
		}

		[Fact]
		public void ScreenAssetsLoadUnderTheScreenRoots()
		{
			var screens = new Dictionary<string, string[]>
			{
				["LogoScreen"] = new[] { "RLogo" },
				["TitleScreen"] = new[] { "Title", "ClickToStart", "StoryDemoBG", "Story" },
				["DifficultySelectScreen"] = new[] { "SelectPanel", "Normal", "Hard", "Expert", "ArrowL", "ArrowR", "StartButton" },
				["OptionsScreen"] = new[] { "Background", "OptionsTitle", "MainWindow", "Gauge" },
				["ManualScreen"] = new[] { "Help", "Page0", "Page1", "Page2", "Page3", "Page4", "Page5", "Page6", "Page7" },
				["RankingScreen"] = new[] { "Background", "Title", "Window", "NormalTab", "HardTab", "ExpertTab" },
				["NameEntryScreen"] = new[] { "Background", "Title", "CharPanel", "OKButton", "LeftArrow" },
				["PauseScreen"] = new[] { "PauseWindow", "ExitGame" },
				["GameplayScreen"] = new[] { "GameStart" },
				["StageResultScreen"] = new[] { "Result", "Congratulations" },
				["TotalResultScreen"] = new[] { "Result", "Rankin", "NewRecord" },
				["ErrorMessageScreen"] = new[] { "SaveDataDamagedMessage", "SaveFailedMessage" },
			};
			foreach (var screen in screens)
			{
				var content = ScreenContent(screen.Key);
				foreach (var name in screen.Value)
					content.Load<Texture2D>(name);
				content.Unload();
			}
		}

		[Fact]
		public void LayoutsPlaceTheControlsOnTheScreen()
		{
			var title = ScreenContent("TitleScreen");
			var positions = title.Load<Point[]>("MenuButtonsLayout");
			var buttons = new[] { "Play", "Ranking", "Options", "Manual", "Exit" };
			Assert.True(positions.Length >= buttons.Length);
			for (int i = 0; i < buttons.Length; i++)
			{
				var texture = title.Load<Texture2D>("MenuButtons/" + buttons[i] + "Button");
				Assert.True(Screen.Contains(new Rectangle(positions[i].X, positions[i].Y, texture.Width, texture.Height)));
			}

			var options = ScreenContent("OptionsScreen");
			var layout = options.Load<Dictionary<string, Point>>("Layout");
			var controls = new Dictionary<string, Texture2D>
			{
				["Title"] = options.Load<Texture2D>("OptionsTitle"),
				["MainWindow"] = options.Load<Texture2D>("MainWindow"),
				["MusicVolGauge"] = options.Load<Texture2D>("Gauge"),
				["SeVolGauge"] = options.Load<Texture2D>("Gauge"),
				["BackButton"] = GlobalContentManager.GetContentManager("UI").Load<Texture2D>("BackButton"),
			};
			foreach (var control in controls)
			{
				var at = layout[control.Key];
				Assert.True(Screen.Contains(new Rectangle(at.X, at.Y, control.Value.Width, control.Value.Height)));
			}
			title.Unload();
			options.Unload();
		}
	}
}

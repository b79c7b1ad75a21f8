/*
 * Two test classes check the packed game content. ArchiveTests opens archives directly through
 * ArchiveManager and compares raw bytes, covering name matching, missing entries and how the
 * access modes choose between the archive and files beside the program. ContentTests joins the
 * shared "Game" collection to get the fixture's graphics device, and loads assets through the
 * game's content managers and the classes that use them: fonts, rank pictures, initial rankings,
 * block bounds, actor sequences, stage patterns, backgrounds and screen layouts. Several tests
 * reach private members by reflection, so renaming those members breaks the tests at run time
 * rather than at compile time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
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
		/// <summary>
		/// Copies the whole entry into memory so that two lookups can be compared as byte arrays;
		/// both streams are disposed when the method returns or throws.
		/// </summary>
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
			// The first read is the reference that the other spellings of the same name must
			// reproduce byte for byte.
			var bytes = Read(archive, "Content/Gameplay/InitialRankingNormal.xnb");

			// Lowercase and uppercase parts, plus backslashes in place of slashes, must still find
			// the same entry.
			Assert.Equal(bytes, Read(archive, "content\\GAMEPLAY\\initialrankingnormal.XNB"));
			// The concatenation gives "Content/Gameplay//InitialRankingNormal.xnb", so the empty
			// segment between the two slashes must be ignored.
			Assert.Equal(bytes, Read(archive, "Content/Gameplay/" + "/" + "InitialRankingNormal.xnb"));
		}

		[Fact]
		public void MissingEntryThrows()
		{
			var archive = new ArchiveManager("Data.bin") { AccessMode = ArchiveAccessMode.Keep };
			// The failure must come from OpenStream itself, not from a later read of the stream.
			Assert.Throws<FileNotFoundException>(() => archive.OpenStream("Content/Gameplay/NoSuchAsset.xnb"));
		}

		[Fact]
		public void AccessModeOrdersArchiveAndFilesBesideTheProgram()
		{
			// The zip holds an entry named like a file beside the program, with other bytes.
			string zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
			// The using blocks close the writer and the zip before ArchiveManager opens the file,
			// so the entry is written out. StreamWriter's default UTF-8 has no byte-order mark, so
			// the entry holds exactly the three bytes of "zip".
			using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
			using (var writer = new StreamWriter(zip.CreateEntry("Skylight.Tests.dll").Open()))
				writer.Write("zip");
			// The finally block deletes the temporary zip even when an assertion fails.
			try
			{
				var archive = new ArchiveManager(zipPath) { AccessMode = ArchiveAccessMode.ArchiveFirst };
				// With ArchiveFirst, the wrongly cased name resolves to the zip entry, so the
				// result is its three bytes.
				Assert.Equal("zip"u8.ToArray(), Read(archive, "skylight.tests.DLL"));

				archive.AccessMode = ArchiveAccessMode.DirectFileFirst;
				// With DirectFileFirst, the same name resolves to the test assembly beside the
				// program, so the bytes must match that file instead.
				Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Skylight.Tests.dll")), Read(archive, "skylight.tests.DLL"));

				archive.AccessMode = ArchiveAccessMode.ArchiveOnly;
				// With ArchiveOnly, a name that is not in the zip throws, whatever lies beside the
				// program.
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
		/// <summary>
		/// The game's 800x600 coordinate space, used with Rectangle.Contains to require that
		/// controls lie wholly on screen.
		/// </summary>
		private static readonly Rectangle Screen = new Rectangle(0, 0, 800, 600);
		/// <summary>
		/// One 60th of a second elapsed at total time zero; it is passed to Draw and used as the
		/// update step.
		/// </summary>
		private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

		private readonly GameFixture fixture;

		public ContentTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void FontsHoldTheCharactersTheyDrawAndEveryRankHasItsPicture()
		{
			var gameplay = GlobalContentManager.GetContentManager("Gameplay");
			var font = gameplay.Load<SpriteFont>("RankingFont");
			// The printable ASCII range, from space to tilde: 95 characters.
			for (char c = ' '; c <= '~'; c++)
				Assert.Contains(c, font.Characters);
			// ScoreDigit has no default character, so measuring throws if one of these is missing.
			Assert.True(gameplay.Load<SpriteFont>("ScoreBoard/ScoreDigit").MeasureString("0123456789:").X > 0);

			// The result screens load "Ranks/" + the rank: each bonus band's and the total's "NNN".
			var scores = new GameplayManager(null, Difficulty.Normal, 1, 1).ScoreManager;
			// Sample scores traced through EvaluateRank: 0 gives D, 2500 gives C, 5000 gives B,
			// 10000 gives A, 15000 gives S, 25000 gives SS and 35000 gives SSS. "NNN" is appended
			// because the total's rank is loaded under that name too.
			var ranks = new[] { 0, 2500, 5000, 10000, 15000, 25000, 35000 }.Select(scores.EvaluateRank).Append("NNN").ToArray();
			Assert.Equal(new[] { "D", "C", "B", "A", "S", "SS", "SSS", "NNN" }, ranks);
			foreach (var rank in ranks)
				gameplay.Load<Texture2D>("Ranks/" + rank); // throws where a picture is missing
		}

		[Fact]
		public void InitialRankingsParseAsTenDescendingRecords()
		{
			var ranking = new RankingData();
			foreach (Difficulty difficulty in Enum.GetValues<Difficulty>())
			{
				// Starting at int.MaxValue lets the first record pass. The strict < then fails on
				// any two equal scores, as well as on any rise.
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
			// Stepping the enum with ++ assumes No1 to No11 are consecutive values. Each shape's
			// name, such as "No1", is also its texture name under "Blocks/".
			for (var shape = BlockShape.No1; shape <= BlockShape.No11; shape++)
			{
				var texture = gameplay.Load<Texture2D>("Blocks/" + shape);
				var bounds = blocks.GetBlockBounds(shape);
				// The bounds must cover the whole picture, anchored at the origin.
				Assert.Equal(new Rectangle(0, 0, texture.Width, texture.Height), bounds);
				Assert.True(bounds.Width <= 64 && bounds.Height <= 64); // a holder slot
			}
		}

		[Fact]
		public void ActorSpritesHoldTheSequenceEachActorPlaysWithACollisionBox()
		{
			var database = Singleton<ActorSpriteDatabase>.Instance;
			foreach (ActorClass actorClass in Enum.GetValues<ActorClass>())
			{
				// Torino is checked on its "Walk" sequence; every other actor class is checked on
				// "Anim".
				var sequence = database[actorClass].Sequences[actorClass == ActorClass.Torino ? "Walk" : "Anim"];
				Assert.NotEmpty(sequence);
				// Every frame of the sequence needs at least one collision box.
				Assert.All(sequence, frame => Assert.NotEmpty(frame.Pattern.Collisions));
			}
		}

		[Fact]
		public void EveryStageOfEveryDifficultyFeedsItsLinesAsTheFieldScrolls()
		{
			// One GameplayManager's actor manager and field are reused; only the StageManager is
			// replaced for each difficulty.
			var gameplay = new GameplayManager(null, Difficulty.Normal, 1, 1);
			var field = gameplay.actorManager.Field;
			foreach (Difficulty difficulty in Enum.GetValues<Difficulty>())
			{
				var stages = field.StageManager = new StageManager(difficulty, gameplay.actorManager);
				for (int stage = 0; stage < StageManager.MaxStages; stage++)
					for (int pattern = 0; pattern < StageManager.MaxPatterns; pattern++)
					{
						// Clearing the field and the actors before each pattern means the blocks
						// counted come from that pattern alone.
						field.Clear();
						gameplay.actorManager.Clear();
						stages.SetStage(stage, pattern);
						int blocks = 0;
						// Each shifted line puts the stage's blocks and actors on the new row above the view.
						while (field.ViewTop > Field.ViewRows)
						{
							// The loop ends only if each Scroll lowers ViewTop. After each step,
							// the row just above the view (ViewTop - 1) is counted for non-zero
							// cells.
							field.Scroll(1.0f);
							blocks += Enumerable.Range(0, Field.Columns).Count(column => field[field.ViewTop - 1, column] != 0);
						}
						// The message names the difficulty, stage and pattern that produced no
						// blocks.
						Assert.True(blocks > 0, $"{difficulty} {stage} {pattern}");
						// The stage's line count must lie between 1 and the view's starting row.
						Assert.InRange(stages.TotalLines, 1, Field.ViewStartRow);
						Assert.True(stages.LimitTime > 0);
					}
			}
		}

		[Fact]
		public void EachStageDrawsABackgroundOfItsOwnOverTheWholeScreen()
		{
			var gameplay = new GameplayManager(null, Difficulty.Normal, 1, 1);
			// ReadyNewStage is private, so it is found and invoked by reflection with the stage
			// index.
			var ready = typeof(GameplayManager).GetMethod("ReadyNewStage", BindingFlags.NonPublic | BindingFlags.Instance);
			var device = fixture.Game.GraphicsDevice;
			var pixels = new Color[800 * 600];
			var pictures = new HashSet<string>();
			for (int stage = 0; stage < StageManager.MaxStages; stage++)
			{
				ready.Invoke(gameplay, new object[] { stage });
				// Runs 60 updates, each 1/60 s apart from time zero, before the background is
				// drawn.
				for (var time = TimeSpan.Zero; time < TimeSpan.FromSeconds(1); time += Frame.ElapsedGameTime)
					gameplay.Update(new GameTime(time, Frame.ElapsedGameTime));

				// The background must cover every pixel, because any magenta left over fails the
				// next assertion.
				device.Clear(Color.Magenta);
				GameFixture.Field<Background>(gameplay, "background").Draw(Frame);
				device.GetBackBufferData(pixels);
				Assert.DoesNotContain(Color.Magenta, pixels);
				// Every 4999th pixel, from index 0 to 479904 (97 samples), is joined into a string
				// key. Identical pictures therefore collapse to one entry in the set.
				pictures.Add(string.Join(",", pixels.Where((_, i) => i % 4999 == 0)));
			}
			// Every stage must give a distinct sampled picture.
			Assert.Equal(StageManager.MaxStages, pictures.Count);
		}

		[Fact]
		public void TheStageFourOverlayIsTwistedByItsSpiralShader()
		{
			fixture.Step(); // a first frame, so the window has its full size
			// Factory index 3 is expected to be a Background4; the cast throws otherwise.
			var background = (Background4)BackgroundFactory.Create(3);
			background.LoadContent();
			// Stripes in place of the flat placeholder, so a twist shows; the overlay at its full 0.6 alpha.
			var device = fixture.Game.GraphicsDevice;
			var stripes = new Texture2D(device, 1024, 1024);
			// i % 1024 is the column, and the division by 64 alternates colours every 64 columns:
			// columns 0 to 63 are white, 64 to 127 black, and so on, giving 16 vertical stripes.
			stripes.SetData(Enumerable.Range(0, 1024 * 1024).Select(i => i % 1024 / 64 % 2 == 0 ? Color.White : Color.Black).ToArray());
			// Slot 1 of the private texture array is the overlay that the shader twists.
			GameFixture.Field<Texture2D[]>(background, "texBackgrounds")[1] = stripes;
			typeof(Background4).GetField("bgAlpha", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(background, 0.6f);
			var spiralRotation = typeof(Background4).GetField("spiralRotation", BindingFlags.NonPublic | BindingFlags.Instance);

			// At spiral angle 0 the shader twists by 2.5 radians per unit from the centre; at π/10 not at all.
			var pictures = new List<Color[]>();
			foreach (var angle in new[] { 0f, MathHelper.Pi / 10 })
			{
				spiralRotation.SetValue(background, angle);
				background.Draw(Frame);
				var pixels = new Color[800 * 600];
				device.GetBackBufferData(pixels);
				pictures.Add(pixels);
			}
			background.UnloadContent();
			stripes.Dispose();

			// xUnit compares the arrays element by element, so any single differing pixel passes.
			Assert.NotEqual(pictures[0], pictures[1]);
		}

		private ContentManager ScreenContent(string screen)
		{
			// Each screen gets its own manager on the global archive, rooted at that screen's
			// content folder; the test unloads both at the end.
			return new ArchiveContentManager(fixture.Game.Services, GlobalContentManager.Archive) { RootDirectory = "Content/Screens/" + screen };
		}

		[Fact]
		public void LayoutsPlaceTheControlsOnTheScreen()
		{
			var title = ScreenContent("TitleScreen");
			// Entry i of the layout is the position of buttons[i]; the layout may hold extra
			// entries, as the next assertion allows.
			var positions = title.Load<Point[]>("MenuButtonsLayout");
			var buttons = new[] { "Play", "Ranking", "Options", "Manual", "Exit" };
			Assert.True(positions.Length >= buttons.Length);
			for (int i = 0; i < buttons.Length; i++)
			{
				var texture = title.Load<Texture2D>("MenuButtons/" + buttons[i] + "Button");
				Assert.True(Screen.Contains(new Rectangle(positions[i].X, positions[i].Y, texture.Width, texture.Height)));
			}

			var options = ScreenContent("OptionsScreen");
			// Indexing this dictionary by a control's name throws KeyNotFoundException when the
			// layout lacks that control.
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

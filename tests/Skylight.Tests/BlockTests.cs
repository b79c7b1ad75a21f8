using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Skylight.Gameplay;
using Skylight.UI;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Xunit;

namespace Skylight.Tests
{
	/// <summary>
	/// Field, BlockHolderSet and BlockCarrier as GameplayManager joins them (Normal, round 1, trial stage),
	/// driven through the game's own InputManager. The view is rows 237..255; the first holder's slot is (712, 112).
	/// </summary>
	[Collection("Game")]
	public class BlockTests
	{
		private static readonly GameTime FrameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

		private readonly GameFixture fixture;
		private readonly Field field;
		private readonly BlockHolderSet holders;
		private readonly BlockCarrier carrier;
		private readonly InputManager input;
		private readonly MouseComponent mouse;
		private readonly KeyboardComponent keyboard;

		public BlockTests(GameFixture fixture)
		{
			this.fixture = fixture;
			var gameplay = new GameplayManager(null, Difficulty.Normal, 1, 1);
			field = GameFixture.Field<Field>(gameplay, "field");
			holders = GameFixture.Field<BlockHolderSet>(gameplay, "blockHolderSet");
			carrier = GameFixture.Field<BlockCarrier>(gameplay, "carrier");
			gameplay.actorManager.Clear(); // Torino alone, at column 0, row 254
			var services = fixture.Game.Services;
			input = (InputManager)services.GetService(typeof(InputManager));
			mouse = (MouseComponent)services.GetService(typeof(IMouseService));
			keyboard = (KeyboardComponent)services.GetService(typeof(IKeyboardService));
		}

		/// <summary>One MainState frame: input, then the holders and the carrier update.</summary>
		private void Frame(Point pointer, bool left = false, bool right = false, params Keys[] keys)
		{
			var down = ButtonState.Pressed;
			var up = ButtonState.Released;
			mouse.Poll(new MouseState(pointer.X, pointer.Y, 0, left ? down : up, up, right ? down : up, up, up));
			keyboard.Poll(new KeyboardState(keys));
			carrier.HandleInput(input);
			holders.Update(FrameTime);
			carrier.Update(FrameTime);
		}

		private static readonly Point Slot = new Point(744, 144);

		/// <summary>Gives the first holder an L block (.# / .# / ##), hovers it, turns it with the keys and grabs it.</summary>
		private BlockHolder Grab(params Keys[] turnWhileHovered)
		{
			var list = GameFixture.Field<List<BlockHolder>>(holders, "holders");
			var holder = list[0];
			typeof(BlockHolder).GetProperty("Block").SetValue(holder, new Block(BlockShape.No5));
			Frame(Slot); Frame(Slot); Frame(Slot);
			foreach (var key in turnWhileHovered) { Frame(Slot, keys: key); Frame(Slot); }
			Frame(Slot, left: true); Frame(Slot);
			Assert.Same(holder.Block, carrier.Block);
			return holder;
		}

		/// <summary>The occupied cells of the view above the floor row.</summary>
		private (int, int)[] Filled()
		{
			return (from r in Enumerable.Range(237, 18) from c in Enumerable.Range(0, 16) where field[r, c] != 0 select (r, c)).ToArray();
		}

		/// <summary>The pointer that centres a w x h block on the cells whose top-left is (row, column).</summary>
		private Point At(int row, int column, int w, int h)
		{
			return new Point(176 + column * 32 + w * 16, (int)((row - field.ViewTop + field.ScrollPosition) * 32) + h * 16);
		}

		[Fact]
		public void TurnedBlockDropsOnTheCellsUnderItAndTheHolderRefills()
		{
			field.Scroll(0.5f);
			var holder = Grab(Keys.X);
			Assert.Equal(BlockRotation.Rotation90, carrier.Block.Rotation);
			// Carried: X turns it clockwise twice, Z back once: 90 + 180 - 90 = 180.
			Frame(Slot, keys: Keys.X); Frame(Slot); Frame(Slot, keys: Keys.Z); Frame(Slot); Frame(Slot, keys: Keys.X);
			Assert.Equal(BlockRotation.Rotation180, carrier.Block.Rotation);

			// ## / #. / #. at rows 245..247, columns 8..9 (the view is half a row scrolled).
			Frame(At(245, 8, 2, 3), left: true);
			Assert.Null(carrier.Block);
			Assert.Null(holder.Block);
			Assert.Equal(new[] { (245, 8), (245, 9), (246, 8), (247, 8) }, Filled());
			BlockTile.Decode(field[247, 8], out var shape, out var rotation, out _);
			Assert.Equal((BlockShape.No5, BlockRotation.Rotation180), (shape, rotation));

			for (int i = 0; i < 200; i++) Frame(Slot);
			Assert.NotNull(holder.Block);
		}

		[Fact]
		public void DropOnAnActorOrABlockSendsTheBlockBackToItsHolder()
		{
			field[246, 9] = BlockTile.WallTile;
			// Over Torino's cell (254, 0); then over the wall.
			foreach (var target in new[] { At(252, 0, 2, 3), At(245, 8, 2, 3) })
			{
				var holder = Grab();
				var block = holder.Block;
				Frame(target, left: true);

				Assert.Null(carrier.Block);
				Assert.Null(holders.GrabbedBlockHolder);
				Assert.Same(block, holder.Block);
				Assert.Equal(new[] { (246, 9) }, Filled());
				for (int i = 0; i < 60; i++) Frame(Slot); // the 0.5 s flight home
			}
		}

		[Fact]
		public void PlacedTilesDrawTheTurnedBlockPicture()
		{
			var device = fixture.Game.GraphicsDevice;
			var sprite = Singleton<BlockSprite>.Instance;
			using var batch = new SpriteBatch(device);
			using var target = new RenderTarget2D(device, 128, 128);
			var pixels = new Color[128 * 128];

			bool[] Render(Action draw)
			{
				device.SetRenderTarget(target);
				device.Clear(Color.Transparent);
				batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp);
				draw();
				batch.End();
				device.SetRenderTarget(null);
				target.GetData(pixels);
				return pixels.Select(p => p.A > 0).ToArray();
			}

			for (var shape = BlockShape.No1; shape <= BlockShape.No11; shape++)
			{
				var block = new Block(shape);
				for (int turn = 0; turn < 4; turn++, block.RollNext())
				{
					var layout = new int[4, 4];
					int w = 0, h = 0;
					for (int i = 0; i < 4; i++)
						for (int j = 0; j < 4; j++)
							if ((layout[i, j] = block[i, j]) != 0) { w = Math.Max(w, j + 1); h = Math.Max(h, i + 1); }

					var tiles = Render(() => sprite.DrawTiles(batch, layout, new Rectangle(0, 0, 4, 4), Vector2.Zero, 2f, Color.White));
					var picture = Render(() => sprite.Draw(batch, block, new Vector2(w * 16, h * 16), 2f, Color.White));
					Assert.True(tiles.SequenceEqual(picture), $"{shape} {block.Rotation}");
					Assert.Contains(true, tiles);
				}
			}

			// The wall is a real cell of the tile sheet.
			BlockTile.Decode(BlockTile.WallTile, out var wallShape, out _, out int size);
			Assert.NotEqual(BlockShape.None, wallShape);
			Assert.True(sprite.TileTexture.Bounds.Contains(new Rectangle(size * 16, ((int)wallShape - 1) * 16, 16, 16)));
		}
	}
}

/*
 * Breaks a block tile into pieces that fly apart, spin and fade, and adds a burst of randomly
 * coloured sparks. FireAt takes one pooled Piece slot for each BrokenBlockPiece value and records
 * its index in active. Update steps each piece and hands its slot back to the pool once its age
 * runs out. Draw renders the sparks through the particle renderer and then the pieces with a
 * SpriteBatch. Pieces are value types kept in the pool, so they are read and changed through
 * pool.DoAction by reference.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.ParticleSystem;
using Valnebex.Xna.Toolkit.Utilities;
using Valnebex.Xna.Extensions;

namespace Skylight.Gameplay.Effects
{
    internal class BrokenBlockPieceEmitter
    {
        /// <summary>
        /// Capacity shared by the pool, the active index list and the spark emitter.
        /// </summary>
        private const int MaxParticles = 128;

        /// <summary>
        /// Seconds each piece lives; the rotation and fade rates are derived from it, so both
        /// finish when the age reaches zero.
        /// </summary>
        private const float Lifetime = 3f;
        /// <summary>
        /// Every value of the enum, so each FireAt spawns one piece per value.
        /// </summary>
        private static readonly BrokenBlockPiece[] Pieces = EnumHelper.GetValues<BrokenBlockPiece>();

        private BasicParticleRenderer renderer;
        private StructPool<Piece> pool = new StructPool<Piece>(MaxParticles);
        /// <summary>
        /// Pool indices of the pieces currently alive, in spawn order.
        /// </summary>
        private List<int> active = new List<int>(MaxParticles);
        private ParticleEmitter emitter = new ParticleEmitter(MaxParticles);

        public BrokenBlockPieceEmitter()
        {
            ContentManager cm = GlobalContentManager.GetContentManager("Gameplay");
            GraphicsDevice device = (cm.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService).GraphicsDevice;

            renderer = new BasicParticleRenderer(device);
            // Sparks are drawn additively; the pieces use their own blend state in Draw.
            renderer.BlendMode = BlendState.Additive;

            emitter.SetParticleTexture(cm.Load<Texture2D>("Particles/Particles"), new Rectangle(0, 0, 32, 32));
            emitter.Modifiers.Add(new RandomColorModifier(0.8f));
            emitter.EmissionsPerSecond = 20;
            emitter.MinEmissionRadius = 4;
            emitter.MaxEmissionRadius = 10;
            // A positive Y force pulls the sparks down the screen.
            emitter.Force = new Vector2(0, 50);
            EmissionParameters ep = emitter.EmissionParameters;
            ep.MinLifetime = 0.5f;
            ep.MaxLifetime = 1f;
            ep.MinInitialSpeed = 10f;
            ep.MaxInitialSpeed = 100f;
            ep.DirectionAngle = 0f;
            ep.SpreadAngle = MathHelper.TwoPi;
            ep.RotationStart = 0f;
            ep.RotationEnd = MathHelper.Pi;
            ep.RotationVariation = 0.5f;
            ep.ScaleStart = 1.5f;
            ep.ScaleEnd = 0.5f;
            ep.ScaleVariation = 0f;
            ep.TintStart = new Vector4(1, 1, 1, 1);
            ep.TintEnd = new Vector4(1, 1, 1, 0);
            ep.TintVariation = 0f;
            ep.AlphaVariation = 0f;
        }

        public void FireAt(Vector2 position, int tile)
        {
            // A tile value of zero or less spawns neither pieces nor sparks.
            if (tile <= 0)
            {
                return;
            }

            foreach (BrokenBlockPiece piece in Pieces)
            {
                int index = pool.Get();

                pool.DoAction(index, (ref Piece p) =>
                {
                    AddPiece(ref p, position, tile, piece);
                });

                active.Add(index);
            }

            // Moves the spark burst 16 units right and down, to the corner shared by the four
            // piece offsets in AddPiece.
            position.X += 16;
            position.Y += 16;

            emitter.Position = position;
            // Passes 1 as the step rather than a frame time.
            emitter.FireAt(1, position);
        }

        /// <summary>
        /// Sets up one piece at origin, offset by 16 on X, Y or both according to which quarter it
        /// is. It is launched with a random sideways speed of up to 50, negative for the left
        /// pieces, and an upward speed of up to 100.
        /// </summary>
        private void AddPiece(ref Piece p, Vector2 origin, int tile, BrokenBlockPiece piece)
        {
            p.Age = Lifetime;
            p.Rectangle = BlockSprite.GetBrokenPieceTextureRectangle(tile, piece);
            p.Position = origin;
            p.Rotation = 0;

            Random r = RandomManager.Random;
            switch (piece)
            {
                case BrokenBlockPiece.UpperLeft:
                    p.Velocity.X = -50 * (float)r.NextDouble();
                    p.Velocity.Y = -100 * (float)r.NextDouble();
                    p.Acceleration.X = -0;
                    p.Acceleration.Y = -0;
                    // Left pieces turn by minus pi over the lifetime and right pieces by plus pi,
                    // so each makes half a turn away from the other side.
                    p.RotationDelta = (-MathHelper.Pi - p.Rotation) / Lifetime;
                    break;
                case BrokenBlockPiece.UpperRight:
                    p.Position.X += 16;
                    p.Velocity.X = 50 * (float)r.NextDouble();
                    p.Velocity.Y = -100 * (float)r.NextDouble();
                    p.Acceleration.X = 0;
                    p.Acceleration.Y = -0;
                    p.RotationDelta = (MathHelper.Pi - p.Rotation) / Lifetime;
                    break;
                case BrokenBlockPiece.LowerLeft:
                    p.Position.Y += 16;
                    p.Velocity.X = -50 * (float)r.NextDouble();
                    p.Velocity.Y = -100 * (float)r.NextDouble();
                    p.Acceleration.X = -0;
                    p.Acceleration.Y = 0;
                    p.RotationDelta = (-MathHelper.Pi - p.Rotation) / Lifetime;
                    break;
                case BrokenBlockPiece.LowerRight:
                    p.Position.X += 16;
                    p.Position.Y += 16;
                    p.Velocity.X = 50 * (float)r.NextDouble();
                    p.Velocity.Y = -100 * (float)r.NextDouble();
                    p.Acceleration.X = 0;
                    p.Acceleration.Y = 0;
                    p.RotationDelta = (MathHelper.Pi - p.Rotation) / Lifetime;
                    break;
            }

            p.Alpha = 1f;
            // Fades at 1/3 per second from alpha 1, for example to 0.5 after 1.5 seconds and to 0
            // at the end of the 3-second life.
            p.AlphaDelta = (0 - p.Alpha) / Lifetime;
        }

        public void Update(GameTime gameTime)
        {
            emitter.Update(gameTime);

            if (active.Count > 0)
            {
                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Loops over a copy because the callback removes finished indices from active.
                new List<int>(active).ForEach(index =>
                {
                    pool.DoAction(index, (ref Piece p) =>
                    {
                        UpdatePiece(dt, ref p);

                        if (!p.IsActive)
                        {
                            // The slot is freed inside the by-ref callback after its last step,
                            // and the index is dropped from active so Draw stops visiting it.
                            pool.Return(index);
                            active.Remove(index);
                        }
                    });
                });
            }
        }

        private void UpdatePiece(float dt, ref Piece p)
        {
            p.Age -= dt;
            p.Velocity.X += p.Acceleration.X * dt;
            p.Velocity.Y += p.Acceleration.Y * dt;
            // Adds a fixed 5 to the downward velocity on each call, not scaled by dt.
            p.Velocity.Y += 5;
            p.Position.X += p.Velocity.X * dt;
            p.Position.Y += p.Velocity.Y * dt;
            p.Rotation += p.RotationDelta * dt;
            p.Alpha += p.AlphaDelta * dt;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, BlockSprite blockSprite)
        {
            renderer.Draw(gameTime, emitter);

            if (active.Count > 0)
            {
                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Pieces use non-premultiplied blending so their alpha fade shows, unlike the
                // additive sparks drawn just before.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                active.ForEach(index =>
                {
                    pool.DoAction(index, (ref Piece p) =>
                    {
                        DrawPiece(dt, spriteBatch, blockSprite, ref p);
                    });
                });
                spriteBatch.End();
            }
        }

        private void DrawPiece(float dt, SpriteBatch spriteBatch, BlockSprite blockSprite, ref Piece p)
        {
            // Draws the piece's tile rectangle at double size, turning around the point (4, 4) of
            // the source rectangle, tinted white with the piece's current alpha.
            spriteBatch.Draw(blockSprite.TileTexture, p.Position, p.Rectangle, new Color(new Vector4(1, 1, 1, p.Alpha)), p.Rotation, new Vector2(4, 4), 2, SpriteEffects.None, 0);
        }

        private struct Piece
        {
            /// <summary>
            /// A piece counts as alive while its remaining age is above zero.
            /// </summary>
            public bool IsActive
            {
                get { return Age > 0; }
            }

            public float Age;

            public Rectangle Rectangle;
            public Vector2 Position;
            public Vector2 Velocity;
            public Vector2 Acceleration;
            public float Rotation;
            public float RotationDelta;
            public float Alpha;
            public float AlphaDelta;
        }
    }
}

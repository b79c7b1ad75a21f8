/*
 * Base for everything placed on the field. Each actor owns a SpriteAnimator built from its class's
 * sprite data, a position in map (tile) units, and the ActorManager through which it reaches the
 * Field. Positions become pixels through Field.TileSize for collision and through
 * Field.FieldMapToScreen for drawing. Update advances the animation and retires non-player actors
 * that fall below the view. Collision uses the first collision rectangle of the current pattern,
 * while block overlap uses a tile-aligned box built from the position and pattern size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.SpriteTool;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;
using System;

namespace Skylight.Gameplay.Actors
{
    /// <summary>
    /// ゲーム中に出現する物や生き物のベースクラスです。
    /// </summary>
    abstract class Actor
    {
        /// <summary>
        /// Sprites are drawn at twice their pixel size; Init restores this scale.
        /// </summary>
        public const float DefaultScale = 2.0f;

        bool active = true;
        /// <summary>
        /// Measured in map units, so 1.0 is one tile. Fractional values occur while an actor moves
        /// between tiles.
        /// </summary>
        protected Vector2 position;

        protected Vector2 scale = new Vector2(DefaultScale, DefaultScale);
        protected Color color = Color.White;

        public ActorManager ActorManager
        {
            get;
            internal set;
        }

        public Field Field
        {
            // Throws NullReferenceException until ActorManager has been set.
            get { return ActorManager.Field; }
        }

        public ActorClass Class
        {
            get;
            private set;
        }

        /// <summary>
        /// この <see cref="Actor"/> がアクティブか、アクティブではないかを示す値を取得、設定します。
        /// </summary>
        public bool IsActive
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// コリジョン境界を描画するかどうかを取得、設定します。
        /// </summary>
        public bool IsCollisionVisible
        {
            get;
            set;
        }

        public Vector2 Position
        {
            get { return position; }
        }

        protected SpriteAnimator Animator
        {
            get;
            private set;
        }

        protected SpriteData Data
        {
            get { return Animator.Data; }
        }

        public Rectangle CollisionBounds
        {
            get
            {
                // Collision rectangles are in the pattern's local pixels; a pattern with none
                // yields Rectangle.Empty.
                if (Animator.CurrentFrame.Pattern.Collisions.Count > 0)
                {
                    return Animator.CurrentFrame.Pattern.Collisions[0];
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
        }

        protected SpritePattern CurrentPattern
        {
            get { return Animator.CurrentFrame.Pattern; }
        }

        protected SpriteEffects SpriteEffects
        {
            get;
            set;
        }

        /// <summary>
        /// マップ単位でのこの <see cref="Actor"/> の幅を取得します。
        /// </summary>
        public int TiledWidth
        {
            // Partial tiles round up: a pattern 20 pixels wide counts as 2 tiles, 32 pixels as 2,
            // and 33 pixels as 3.
            get { return (int)Math.Ceiling(CurrentPattern.Bounds.Width / 16.0f); }
        }

        /// <summary>
        /// マップ単位でのこの <see cref="Actor"/> の高さを取得します。
        /// </summary>
        public int TiledHeight
        {
            get { return (int)Math.Ceiling(CurrentPattern.Bounds.Height / 16.0f); }
        }

        protected Actor(ActorClass actorClass)
        {
            Class = actorClass;

            // The indexer throws if ActorSpriteDatabase.LoadContent has not run. The player class
            // starts on its Walk sequence and every other class on Anim; both loop.
            Animator = new SpriteAnimator(ActorSpriteDatabase.Instance[actorClass]);
            if (actorClass == ActorClass.Torino)
            {
                Animator.SetSequence("Walk");
            }
            else
            {
                Animator.SetSequence("Anim");
            }
            Animator.Rewind();
            Animator.IsLooping = true;
        }

        /// <summary>
        /// この <see cref="Actor"/> の各種パラメータを初期化します。
        /// </summary>
        public virtual void Init()
        {
            // Only animation, scale and color are reset here. Position and IsActive are left to
            // the caller or to subclasses such as Enemy.
            Animator.Rewind();
            scale = new Vector2(DefaultScale, DefaultScale);
            color = Color.White;
        }

        public virtual void SetFieldMap(int x, int y)
        {
            position.X = x;
            position.Y = y;
        }

        public bool TestCollision(Actor other)
        {
            if (this == other)
            {
                return false;
            }

            Rectangle rect1 = CollisionBounds,
                      rect2 = other.CollisionBounds;
            // Local rectangles are shifted by position times tile size. With TileSize 16, position
            // (3, 5.5) moves a rectangle by 48 and 88 pixels.
            rect1.X += (int)(position.X * Field.TileSize);
            rect1.Y += (int)(position.Y * Field.TileSize);
            rect2.X += (int)(other.position.X * Field.TileSize);
            rect2.Y += (int)(other.position.Y * Field.TileSize);

            bool intersected;
            rect1.Intersects(ref rect2, out intersected);
            return intersected;
        }

        public bool CanMove(float fieldMapX, float fieldMapY)
        {
            // Math.Floor, unlike an int cast, maps -0.5 to -1. The row is passed before the
            // column, together with the pattern's size in tiles.
            return Field.IsValidEmpty((int)Math.Floor(fieldMapY), (int)Math.Floor(fieldMapX), TiledWidth, TiledHeight);
        }

        /// <summary>
        /// この <see cref="Actor"/> が <paramref name="block"/> と重なっているかどうかを判定します。以降の `TiledX` はすべてマップ単位の `X` を意味します。
        /// </summary>
        /// <param name="block">この <see cref="Actor"/> と当たり判定を行う <see cref="Block"/>。</param>
        /// <param name="fieldLoc"><paramref name="block"/> のマップ単位でのスクリーン上での座標。</param>
        public bool IsOverlapBlock(Block block, Point fieldLoc)
        {
            var tiledBounds = GetTiledBounds();
            return block.IsOverlapTileSpace(fieldLoc, tiledBounds);
        }

        /// <summary>
        /// この <see cref="Actor"/> のマップ単位でのバウンディングボックスを取得します。
        /// </summary>
        /// <returns>マップ単位でのバウンディングボックスを表す <see cref="Rectangle"/>。</returns>
        private Rectangle GetTiledBounds()
        {
            float x = position.X,
                  y = position.Y;
            // Rounding up and then taking min and max makes a fractional position cover both tiles
            // it straddles. Example: position (2.0, 3.4) with a 2x2 pattern gives left 2, top 3,
            // right 3 and bottom floor(4 + 1) = 5, so the box is 2 tiles wide and 3 tall.
            x = (float)Math.Ceiling(x);
            y = (float)Math.Ceiling(y);
            float minX = Math.Min(position.X, x),
                  minY = Math.Min(position.Y, y),
                  maxX = Math.Max(position.X, x),
                  maxY = Math.Max(position.Y, y);
            int tiledLeftX = (int)Math.Floor(minX),
                tiledTopY = (int)Math.Floor(minY),
                tiledRightX = (int)Math.Floor(maxX + TiledWidth - 1),
                tiledBottomY = (int)Math.Floor(maxY + TiledHeight - 1);
            return new Rectangle(
                tiledLeftX, tiledTopY,
                Math.Abs(tiledRightX - tiledLeftX) + 1, Math.Abs(tiledBottomY - tiledTopY) + 1);
        }

        public virtual void Update(GameTime gameTime)
        {
            Animator.Update(gameTime);

            // Non-player actors are retired once their truncated row, minus one, is below the
            // view's bottom. With View.Bottom 20, y 22.0 gives 21 and deactivates; y 21.9 gives 20
            // and does not.
            if (Field.View.Bottom < (int)(position.Y) - 1 && Class != ActorClass.Torino)
            {
                IsActive = false;
            }
        }

        public virtual void Draw(GameTime gameTime, DrawManager drawManager)
        {
            DrawSpriteFrame(drawManager.SpriteBatch);
            if (IsCollisionVisible)
            {
                // Alpha 0x80 makes the box half transparent over the sprite.
                DrawCollisionBounds(drawManager, new Color(0xFF, 0x00, 0x00, 0x80));
            }
        }

        public void DrawCollisionBounds(DrawManager drawManager, Color color)
        {
            if (Animator.CurrentFrame.Pattern.Collisions.Count == 0) { return; }

            var collision = Animator.CurrentFrame.Pattern.Collisions[0];
            // Uses the same first collision rectangle as CollisionBounds, moved to the actor's
            // screen position.
            var pos = Field.FieldMapToScreen(position);
            collision.X += (int)pos.X;
            collision.Y += (int)pos.Y;
            drawManager.FillRectangle(collision, color);
        }

        private void DrawSpriteFrame(SpriteBatch spriteBatch)
        {
            var frame = Animator.CurrentFrame;
            // A missing frame or pattern skips drawing instead of throwing.
            if (frame == null || frame.Pattern == null) { return; }

            Vector2 pos = Field.FieldMapToScreen(position);
            frame.Pattern.Draw(spriteBatch, ref pos, ref scale, color);
        }

        /// <summary>
        /// Lets subclasses draw the current frame at any screen position, scale and color instead
        /// of the actor's own.
        /// </summary>
        protected void DrawSpriteFrame(SpriteBatch spriteBatch, Vector2 screenPos, Vector2 scale, Color color)
        {
            var frame = Animator.CurrentFrame;
            if (frame == null || frame.Pattern == null) { return; }

            frame.Pattern.Draw(spriteBatch, ref screenPos, ref scale, color);
        }
    }
}

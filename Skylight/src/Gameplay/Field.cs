using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Valnebex.Xna.Toolkit;
using Valnebex.Xna.Extensions;

namespace Skylight.Gameplay
{
    /// <summary>
    /// Field class contains the playing field map.
    /// </summary>
    sealed class Field
    {
        /// <summary>
        /// size of each block
        /// </summary>
        public const int TileSize = 32;

        /// <summary>
        /// Total rows count
        /// </summary>
        public const int Rows = 256;

        /// <summary>
        /// total columns
        /// </summary>
        public const int Columns = 16;

        /// <summary>
        /// Number of view rows.
        /// </summary>
        public const int ViewRows = 19;

        /// <summary>
        /// Number of view columns
        /// </summary>
        public const int ViewColumns = 16;

        /// <summary>
        /// View rect width
        /// </summary>
        public const int ViewWidth = ViewColumns * TileSize;

        /// <summary>
        /// View rect height
        /// </summary>
        public const int ViewHeight = ViewRows * TileSize;

        /// <summary>
        /// Start hidden row
        /// </summary>
        public const int ViewStartRow = Rows - ViewRows;

        /// <summary>
        /// Start view column
        /// </summary>
        public const int ViewStartColumn = 0;


        /// <summary>
        /// Gets the value of the block at the specified point
        /// </summary>
        public int this[int y, int x]
        {
            // No bounds check here. Row must be in 0..Rows-1 and column in 0..Columns-1, or the
            // array access throws.
            get { return layout[y, x]; }
            set { layout[y, x] = value; }
        }


        /// <summary>
        /// Gets the view rect.
        /// </summary>
        public Rectangle View
        {
            get { return view; }
            set { view = value; }
        }

        /// <summary>
        /// Gets or sets the position of the field.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Gets the amount of scroll in current frame.
        /// </summary>
        public float ScrollPosition { get; private set; }


        /// <summary>
        /// Gets the effector for the field.
        /// </summary>
        public FieldEffector Effector { get; private set; }

        /// <summary>
        /// Gets or sets the stage manager.
        /// </summary>
        public StageManager StageManager { get; set; }

        /// <summary>
        /// Get the reference to all the textures
        /// </summary>
        Texture2D texGrid;
        Texture2D texBloom;

        Curve blockBlinkCurve;


        /// <summary>
        /// Gets or sets the blocks tint.
        /// </summary>
        public Color BlockTint { get; set; }

        /// <summary>
        /// Gets or sets the view start row.
        /// </summary>
        public int ViewTop
        {
            // View is in cells, not pixels. Its Y is the top field row shown, and its Height is
            // always ViewRows.
            get { return View.Top; }
            set
            {
                // The top is clamped to 0..ViewStartRow, so the view never leaves the layout.
                // Setting 300 gives 237, and setting -4 gives 0.
                if (value < 0) { view.Y = 0; return; }
                if (value > ViewStartRow) { view.Y = ViewStartRow; return; }
                view.Y = value;
            }
        }



        #region Fields
        /// <summary>
        /// The field is Rows by Columns cells, indexed [row, column]. 0 means empty, and any other
        /// value is a tile type.
        /// </summary>
        int[,] layout = new int[Rows, Columns];
        /// <summary>
        /// The view starts at the bottom of the field. Its Y is 237 (256 - 19), so it covers rows
        /// 237 to 255.
        /// </summary>
        Rectangle view = new Rectangle(0, ViewStartRow, ViewColumns, ViewRows);

        
        #endregion

        #region Constructor
        public Field(FieldEffector effector)
        {

            // All content comes from the shared "Gameplay" content manager, so these assets are
            // not owned or unloaded by the field.
            ContentManager content = GlobalContentManager.GetContentManager("Gameplay");

            texGrid = content.Load<Texture2D>("Field/Grid");
            texBloom = content.Load<Texture2D>("Blocks/BlockBloom");

            blockBlinkCurve = content.Load<Curve>("Field/BlockBlinkCurve");

            this.Effector = effector;

            this.BlockTint = Color.White;

            // Clear also sets up the solid bottom row, so it must run before any drop check.
            Clear();
        }
        #endregion


        #region Utility methods
        /// <summary>
        /// Clears the field entirely.
        /// </summary>
        public void Clear()
        {
            // Every row except the last is emptied. The last row is filled with walls below, so
            // falling pieces have a floor.
            for (int row = 0; row < Rows - 1; row++)
                for (int col = 0; col < Columns; col++)
                    layout[row, col] = 0;

            for (int i = 0; i < Columns; i++)
            {
                layout[Rows - 1, i] = BlockTile.WallTile;
            }

            ScrollPosition = 0.0f;

            // This resets the view to the bottom and drops any scroll progress, matching a new
            // field.
            view = new Rectangle(0, ViewStartRow, ViewColumns, ViewRows);
            BlockTint = Color.White;


        }

       
        /// <summary>
        /// Resets the scroll position to 0.0f.
        /// </summary>
        public void ResetScroll()
        {
            ScrollPosition = 0.0f;
        }

        /// <summary>
        /// Scroll the field up by specified speed.
        /// </summary>
        /// <param name="speed"></param>
        public void Scroll(float speed)
        {
            // Scrolling only ever goes up. A negative speed throws instead of moving the view
            // down.
            if (speed < 0.0f) throw new ArgumentOutOfRangeException("speed");

            // Scrolling stops once the view top is at or above row ViewRows (19). After that
            // nothing moves and ScrollPosition stays put.
            if (ViewTop - ViewRows <= 0) return;

            // ScrollPosition is the fraction of a row scrolled, from 0 up to 1. With speed 0.25 it
            // takes four calls to shift one line.
            ScrollPosition += speed;

            if (ScrollPosition >= 1.0f)
            {
                // The fraction is reset to 0, not carried over. A speed of 1 or more still shifts
                // only one line per call.
                ScrollPosition = 0.0f;
                ShiftLine();

            }
        }

        /// <summary>
        /// Shift the line.
        /// </summary>
        void ShiftLine()
        {
            // After moving the view up one row, View.Bottom is the row just below it. Going from
            // top 237 to 236, that is row 255, which is then cleared.
            ViewTop -= 1;
            for (int i = 0; i < Columns; i++)
            {
                layout[View.Bottom, i] = 0;
            }

            
            // The stage manager is optional here. It is told about each new line only after the
            // layout has been updated.
            if (StageManager != null)
                StageManager.NextLine(this);
        }
       
        /// <summary>
        /// Converts the field location to screen location.
        /// </summary>
        /// <param name="fieldLoc">Location within the field.</param>
        public Vector2 FieldMapToScreen(Vector2 fieldLoc)
        {
            // This returns the pixel position of a field cell relative to the view, plus the
            // scroll fraction. Cell row View.Y+2 with scroll 0.5 gives y = 2.5 * 32 = 80.
            return new Vector2((fieldLoc.X - View.X) * TileSize,
                ((fieldLoc.Y - View.Y) + ScrollPosition) * TileSize);
        }

        /// <summary>
        /// Converts the location in screen to a point in the field.
        /// </summary>
        public Point ScreenToFieldMap(int x, int y)
        {
            Point pt;
            // Floored, so points left of or above the view map outside it. A screen x of 70 maps to
            // column View.Left + 2. Rows are shifted down by the scroll fraction, as in FieldMapToScreen.
            pt.X = (int)Math.Floor(x / (float)TileSize) + View.Left;
            pt.Y = (int)Math.Floor(y / (float)TileSize - ScrollPosition) + View.Top;
            return pt;
        }


       

        /// <summary>
        /// checks whether a specified point is within the valid index space of the field.
        /// </summary>
        public bool CheckInSpace(int row, int col)
        {
            return col >= 0 && col < Columns && row >= 0 && row < Rows;
        }
        
        /// <summary>
        /// Checks whether a specified point is within the valid view space.
        /// </summary>
        public bool CheckInViewSpace(int row, int col)
        {
            // While a scroll is in progress, the row just above the view is partly visible, so the
            // check widens by one row upward.
            if (ScrollPosition > 0.0f)
            {
                Rectangle r = View;
                r.Y--;
                if (r.Y < 0) r.Y = 0;
                // The height grows only while the widened rect still ends before the last row.
                // Near the bottom it keeps ViewRows rows.
                if (r.Y + r.Height < Rows - 1) r.Height++;
                return r.Contains(col, row);
            }

            return View.Contains(col, row);
        }

        #endregion
        #region Map manipulation methods

        /// <summary>
        /// Checks whether the specified cell is empty or not.
        /// Returns true if cell is empty.
        /// </summary>
        public bool IsValidEmpty(int row, int column)
        {
            // Out-of-range cells count as not empty, so the edges act like walls.
            return (CheckInSpace(row, column) && layout[row, column] == 0);
        }

        /// <summary>
        /// Overloaded method. Check whether the specified region is empty.
        /// </summary>
        /// <param name="row">Starting point row.</param>
        /// <param name="column">Starting point column</param>
        /// <param name="tileWidth">Cells width</param>
        /// <param name="tileHeight">Cells height</param>
        public bool IsValidEmpty(int row, int column, int tileWidth, int tileHeight)
        {
            // Width and height here are given in cells. A zero or negative size checks nothing and
            // returns true.
            for (int r = row; r < row + tileHeight; r++)
                for (int c = column; c < column + tileWidth; c++)
                    if (!CheckInSpace(r, c) || layout[r, c] != 0) return false;
            return true;
        }


        /// <summary>
        /// Checks whether the specified block can be dropped at the specified point
        /// </summary>
        /// <param name="block">block to check</param>
        /// <param name="location">position</param>
        public bool CanDropBlock(Block block, Point location)
        {
            // cycle through every row of the passed block
            for (int i = 0; i < 4; i++)
                // cycle through every column of the passed block
                for (int j = 0; j < 4; j++)
                    if (block[i, j] != 0)
                    {
                        // A block is a 4x4 mask. Only its non-zero cells are tested, so empty
                        // cells may hang outside the field.
                        int y = location.Y + i, x = location.X + j;

                        if (!CheckInSpace(y, x)) return false;
                        // A piece cannot be dropped onto cells that are out of view, which
                        // includes rows hidden above the visible area.
                        if (!CheckInViewSpace(y, x)) return false;
                        if (layout[y, x] != 0) return false;
                    }
            return true;
        }

        /// <summary>
        /// Puts the block at the specified location.
        /// </summary>
        public void PutBlock(Block block, Point location)
        {
            // cycle through every row of the passed block.
            for (int i = 0; i < 4; i++)
                // cycle through every column of the passed block
                for (int j = 0; j < 4; j++)
                {
                    // There are no bounds or overlap checks here. Callers must have passed
                    // CanDropBlock for the same location first.
                    int blk = block[i, j];
                    if (blk != 0) layout[location.Y + i, location.X + j] = blk;
                }
        }

        /// <summary>
        /// Breaks the block specified by the field point.
        /// </summary>
        /// <param name="row">row in field</param>
        /// <param name="column">column in field</param>
        public bool BreakBlock(int row, int column)
        {
            // The cell is cleared before the effect fires. The effect is given the tile type so it
            // can draw the matching pieces.
            int type = layout[row, column];

            if (type != 0)
            {
                layout[row, column] = 0;

                Effector.BreakBlockEffect(FieldMapToScreen(new Vector2(column, row)), type);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Breaks an area specified by starting row,column point to ending row, column point.
        /// </summary>
        public bool BreakBlock(int startRow, int startColumn, int endRow, int endColumn)
        {
            if (startRow < 0) startRow = 0;
            if (startColumn < 0) startColumn = 0;
            // The end row and column are exclusive, so they are clamped to Rows and Columns, not
            // Rows-1. Start values above the range just produce empty loops.
            if (endRow >= Rows) endRow = Rows;
            if (endColumn >= Columns) endColumn = Columns;

            bool result = false;
            for (int row = startRow; row < endRow; row++)
                for (int col = startColumn; col < endColumn; col++)
                    result |= BreakBlock(row, col);

            return result;
        }

  
        /// <summary>
        /// Fades out block.
        /// </summary>
        public bool FadeOutBlock(int row, int column)
        {
            int type = layout[row, column];
            if (type != 0)
            {
                layout[row, column] = 0;
                // This works like BreakBlock but triggers the fade effect. Note that the argument
                // order of the effect call differs.
                Effector.FadeOutBlockEffect(type, FieldMapToScreen(new Vector2(column, row)));

                return true;
            }

            return false;

        }

        #endregion

        #region Draw & Update methods
        /// <summary>
        /// Update the data
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draw the field background, including Field.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Utilities.Singleton<DrawManager>.Instance.SpriteBatch;

            
            // The goal line is drawn first, so the blocks draw over it.
            DrawGoalLine(gameTime);
            DrawField(gameTime, spriteBatch);
        }


        public void DrawGrid()
        {
            SpriteBatch spriteBatch = Utilities.Singleton<DrawManager>.Instance.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
             


            Color color = new Color(224, 224, 224, 255);
            // Starting at row -1 draws an extra grid row above the view. That row slides in as
            // ScrollPosition grows.
            for (int row = -1; row < ViewRows; row++)
                for (int col = 0; col < Columns; col++)
                    spriteBatch.Draw(texGrid, new Vector2(col * Field.TileSize,
                        row * Field.TileSize + ScrollPosition * Field.TileSize), color);
            spriteBatch.End();
            
        }

        void DrawField(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The drawing starts one tile above the view. With scroll 0 the extra row sits at y =
            // -32, and with scroll 0.5 at y = -16.
            Vector2 position = new Vector2(0.0f, (ScrollPosition - 1.0f) * TileSize);
            Rectangle viewRect = View;

            // One extra row is included above the view to match that offset. It is clamped at 0
            // once the view reaches the top.
            viewRect.Y -= 1;
            viewRect.Height += 1;
            if (viewRect.Y < 0) viewRect.Y = 0;



            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Point filtering keeps the tile pixels sharp at the scale 2.0 passed below.
            spriteBatch.GraphicsDevice.SetAllTextureFilter(0, TextureFilter.Point);
            Utilities.Singleton<BlockSprite>.Instance.DrawTiles(spriteBatch, layout, viewRect, position, 2.0f, BlockTint);

            spriteBatch.End();

            DrawBlockBloom(gameTime, spriteBatch, position, viewRect);
        }

        void DrawGoalLine(GameTime gameTime)
        {
            // StageManager must be set before Draw is called, because it is used here without a
            // null check. The goal row is TotalLines rows above the bottom.
            int startRow = Rows - StageManager.TotalLines;
            // The line is drawn only once the goal row is at or below the view top.
            if (ViewTop <= startRow)
            {
                Vector2 viewportOffset = new Vector2(0.0f, (ScrollPosition - 1.0f) * TileSize);
                DrawManager drawManager = Utilities.Singleton<DrawManager>.Instance;

              
                drawManager.Begin(BlendState.Additive);
                // The +1 accounts for the extra row above the view that is built into the offset.
                // Goal row = ViewTop gives y = (scroll - 1) * 32 + 32.
                int line = (int)viewportOffset.Y + (startRow - ViewTop + 1) * TileSize;

                // This maps the cosine from -1..1 to 0..1, so the line's alpha pulses about 0.8
                // times a second (5 / 2π).
                float t = (((float)Math.Cos((float)gameTime.TotalGameTime.TotalSeconds * 5.0f)) * 0.5f) + 0.5f;

                // This is a 4 pixel band centred on the line, spanning the 512 pixel view width.
                drawManager.FillRectangle(new Rectangle(0, line - 2, ViewWidth, 4), 
                    new Color(0.2f, 1.0f, 0.0f, t));
                drawManager.End();
  
            }
        }

        /// <summary>
        /// Draws block bloom
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="pt"></param>
        /// <param name="rect"></param>
        void DrawBlockBloom(GameTime gameTime, SpriteBatch spriteBatch, Vector2 pt, Rectangle rect)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            // The blink curve is sampled at half the game time, so its timeline runs at half
            // speed. Its value is scaled to at most 0.18 alpha.
            float seconds = (float)gameTime.TotalGameTime.TotalSeconds * 0.5f;
            float power = blockBlinkCurve.Evaluate(seconds) * 0.18f;
            Color bloomColor = new Color(new Vector4(1.0f, 1.0f, 0.5f, power));
           
            // selectively draw the bloom over the occupied cells
            for (int row = rect.Top; row < rect.Bottom; row++)
                for (int column = rect.Left; column < rect.Right; column++)
                    if(layout[row, column] != 0)
                        spriteBatch.Draw(texBloom, new Vector2((column - rect.X) * Field.TileSize + (int)pt.X - 8, (row - rect.Y) * Field.TileSize + (int)pt.Y - 8),
                            bloomColor);

           
            spriteBatch.End();

           
            
        }

        #endregion
    }
}

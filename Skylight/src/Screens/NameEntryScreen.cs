/*
 * Lets the player type a name for a new ranking entry by clicking character panels laid out in a
 * grid. Clicking a panel appends its character to the name, up to ten characters; BackSpace
 * removes the last character. OK stores the name with the difficulty, entry number, score and rank
 * in the profile's ranking, saves the profile and exits. On exit a RankingScreen for the same
 * difficulty and entry number is always opened. A mouse-driven scrolling background sits behind
 * dark bars, the text box and a pulsing cursor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Gameplay;
using Skylight.Audio;
using Skylight.UI;

namespace Skylight.Screens
{
    internal class NameEntryScreen : MyGameScreen
    {
        /// <summary>
        /// Once the name reaches this length, typing replaces the last character instead of adding
        /// one.
        /// </summary>
        private const int MaxNameLength = 10;
        /// <summary>
        /// Width in pixels of one character cell in the name box; it also sets the box width and
        /// the cursor step.
        /// </summary>
        private const int CharSize = 30;

        /// <summary>
        /// Starts empty, and OK does nothing while it stays empty.
        /// </summary>
        private string entryName = "";
        private int entryNumber = -1;
        private Difficulty entryDifficulty;
        private int entryScore;
        private string entryRank;

        private SpriteFont font;
        private UIControlCollection controls = new UIControlCollection();
        private ScreenBackground background;

        private Texture2D texTitle;
        private Texture2D texPanel;
        private Texture2D texBackSpace;
        private Texture2D texOKButton;

        /// <summary>
        /// A button whose Name is its single character. It brightens when the mouse is over it and
        /// draws that character centered on the panel at 90% of the button's scale.
        /// </summary>
        private class CharPanel : UIButton
        {
            /// <summary>
            /// Static values shared by all panels; LoadContent must assign them before constructing
            /// any CharPanel, because the constructor passes PanelTexture to the base.
            /// </summary>
            public static SpriteFont Font { get; set; }
            public static Texture2D PanelTexture { get; set; }
            public CharPanel(char character)
                : base(character.ToString(), PanelTexture, new Color(100, 100, 100), 1f, 1.4f)
            {
            }
            public override void Draw(GameTime gameTime)
            {
                if (IsOver)
                    Color = Color.White;
                else
                    Color = new Color(200, 200, 200);
                base.Draw(gameTime);

                // draw font.
                DrawManager draw = Singleton<DrawManager>.Instance;
                // Using half the measured string size as the origin centers the glyph on the point
                // computed below, which is the panel's middle shifted 3 pixels down.
                Vector2 fsize = Font.MeasureString(Name);
                Vector2 location = new Vector2(
                    Location.X + PanelTexture.Width / 2,
                    Location.Y + PanelTexture.Height / 2 + 3);
                draw.Begin();
                draw.SpriteBatch.DrawString(
                    Font,
                    Name,
                    location,
                    Color,
                    0.0f,
                    fsize / 2f,
                    Scale * 0.9f,
                    SpriteEffects.None,
                    0f);
                draw.End();
            }
        }

        /// <summary>
        /// Six rows of printable characters from space to tilde, 16 per row, except the last row,
        /// which has 15; each character becomes one panel.
        /// </summary>
        private static readonly string[] CharTable =
            new string[]{
                " !\"#$%&'()*+,-./",
                "0123456789:;<=>?",
                "@ABCDEFGHIJKLMNO",
                "PQRSTUVWXYZ[\\]^_",
                "`abcdefghijklmno",
                "pqrstuvwxyz{|}~",
            };

        public NameEntryScreen(Difficulty entryDifficulty, int entryNumber, int entryScore, string entryRank)
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.entryDifficulty = entryDifficulty;
            this.entryNumber = entryNumber;
            this.entryScore = entryScore;
            this.entryRank = entryRank;
        }

        protected override void OnExiting(EventArgs e)
        {
            base.OnExiting(e);
            // Opens the ranking for the same difficulty and entry number, so the entry just stored
            // can be shown there.
            this.ScreenManager.AddScreen(new RankingScreen(entryDifficulty, entryNumber));
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            Content.RootDirectory = "Content/Screens/NameEntryScreen";

            // load content.
            ContentManager contentFont = GlobalContentManager.GetContentManager("Gameplay");
            this.font = contentFont.Load<SpriteFont>("RankingFont");
            this.background
                = new ScreenBackground(this.Content.Load<Texture2D>("Background"));
            texTitle = Content.Load<Texture2D>("Title");
            texPanel = Content.Load<Texture2D>("CharPanel");
            texOKButton = Content.Load<Texture2D>("OKButton");
            texBackSpace = Content.Load<Texture2D>("LeftArrow");

            // set content for CharPanel.
            CharPanel.Font = font;
            // Assigned before the loops below, which construct CharPanels that read these values.
            CharPanel.PanelTexture = texPanel;

            // Column 15 of row 5 is the empty sixteenth cell of the 15-character last row, so
            // BackSpace completes the grid.
            AddButton("BackSpace", texBackSpace, 64 + 15 * texPanel.Width, 220 + 5 * texPanel.Height);
            AddButton("OKButton", texOKButton, 333, 530);

            // Removes the last character on a left click; it does nothing when the name is empty.
            this.controls["BackSpace"].Click += delegate(object sender, UIClickEventArgs e)
            {
                if (e.LeftButton && entryName.Length > 0)
                {
                    entryName = entryName.Remove(entryName.Length - 1);
                }
            };
            ((UIButton)this.controls["BackSpace"]).ClickSound = SoundEffect.PutBlock;
            // The ranking insert happens before Save, so the saved profile contains the new entry;
            // an empty name cannot be submitted.
            this.controls["OKButton"].Click += delegate(object sender, UIClickEventArgs e)
            {
                if (e.LeftButton && entryName.Length > 0)
                {
                    RankingData ranking = SkylightGame.Instance.GameProfile.Ranking;
                    ranking.InsertScoreData(entryDifficulty, entryNumber, entryName, entryScore, entryRank);
                    SkylightGame.Instance.GameProfile.Save();
                    this.ExitScreen();
                }
            };

            // insert character panel.
            for (int i = 0; i < CharTable.Length; i++)
            {
                for (int j = 0; j < CharTable[i].Length; j++)
                {
                    // Cell (i, j) sits at x = 64 + j × width and its bottom at y = 220 + i ×
                    // height; for example the character 'A' (row 2, column 1) gets x = 64 + width.
                    AddCharPanelButton(CharTable[i][j], 64 + j * texPanel.Width, 220 + i * texPanel.Height);
                }
            }
        }

        private void AddButton(string name, Texture2D texture, int x, int y)
        {
            UIButton button =
                new UIButton(name, texture,
                new Color(100, 100, 100),
                1, 1.4f);
            // The given y is the bottom edge of the button, matching the layout used in
            // AddCharPanelButton.
            button.Location =
            new Point(
                x,
                y - texture.Height);
            this.controls.Add(button);
        }

        private void AddCharPanelButton(char character, int x, int y)
        {
            UIButton charPanel
                = new CharPanel(character);
            charPanel.Location =
            new Point(
            x,
            y - texPanel.Height);
            charPanel.ClickSound = SoundEffect.Type;
            // The character is read from the clicked panel's Name instead of the loop variable, so
            // each handler uses its own panel's character.
            charPanel.Click += delegate(object sender, UIClickEventArgs e)
            {
                if (e.LeftButton)
                {
                    if (entryName.Length < MaxNameLength)
                    {
                        this.entryName += ((CharPanel)sender).Name;
                    }
                    else
                    {
                        // At ten characters the last one is overwritten, for example "ABCDEFGHIJ"
                        // plus 'K' becomes "ABCDEFGHIK".
                        this.entryName = this.entryName.Remove(this.entryName.Length - 1);
                        this.entryName = this.entryName + ((CharPanel)sender).Name[0];
                    }
                }
            };
            this.controls.Add(charPanel);
        }

        protected override void HandleInput(GameTime gameTime)
        {
            base.HandleInput(gameTime);
            // Mouse movement scrolls the background before the buttons receive the same input.
            background.HandleInput(this.Input);
            controls.HandleInput(gameTime, this.Input);
        }

        protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            background.Update(gameTime);
            controls.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);

            // 上下のパネルを描きます。
            this.ScreenManager.FillRectangle(
                new Rectangle(0, 0, SkylightGame.ScreenWidth, 100),
                new Color(0, 0, 0, 128));
            this.ScreenManager.FillRectangle(
                new Rectangle(0, 460, SkylightGame.ScreenWidth, 240),
                new Color(0, 0, 0, 128));

            Vector2 origin = new Vector2(250, 130);
            Vector2 cursor = origin;
            // draw entering text panel.
            this.ScreenManager.FillRectangle(
                new Rectangle((int)origin.X - 2, (int)origin.Y - 6, CharSize * MaxNameLength + 4, 42),
                new Color(64, 64, 64, 255));
            // The box is 30 × 10 + 4 = 304 pixels wide. The cursor moves one 30-pixel cell per
            // character but stops at cell 9, where a full name's next character would replace the
            // last one; for example three characters put it at x = 250 + 90 = 340.
            cursor.X += Math.Min(MaxNameLength - 1, this.entryName.Length) * CharSize;

            // draw cursor moving back and forth.
            float sin = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 10f) * 0.5f + 0.5f;
            // The sine is mapped to 0..1 and halved, so the cursor's alpha pulses between 0 and
            // 0.5 about every 0.63 seconds (2π / 10).
            this.ScreenManager.FillRectangle(
                new Rectangle((int)cursor.X, (int)cursor.Y - 4, CharSize, 38),
                new Color(200, 200, 255, sin * 0.5f));

            // draw images.
            SpriteBatch batch = this.SpriteBatch;
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            batch.Draw(
                this.texTitle,
                new Vector2(285, 70 - texTitle.Height),
                Color.White);
            
            // draw characters.
            if (!string.IsNullOrEmpty(this.entryName))
            {
                foreach (char c in this.entryName)
                {
                    // Each character is centered in its own 30-pixel cell rather than drawn at its
                    // natural width, so the text lines up with the cursor cells.
                    Vector2 fontSize = this.font.MeasureString(c.ToString());
                    batch.DrawString(
                        this.font,
                        c.ToString(),
                        origin + new Vector2((CharSize - fontSize.X) / 2f, (CharSize - fontSize.Y) / 2f),
                        Color.White);
                    origin.X += CharSize;
                }
            }
            batch.End();

            this.controls.Draw(gameTime);

            // フェードイン・アウト用の暗転
            if (this.ScreenState == ScreenState.TransitionOn ||
                this.ScreenState == ScreenState.TransitionOff)
            {
                // The black overlay is opaque at the start of a fade-in and at the end of a
                // fade-out.
                this.ScreenManager.FadeBackBuffer(Color.Black, 1f - TransitionAlpha);
            }
        }
    }
}

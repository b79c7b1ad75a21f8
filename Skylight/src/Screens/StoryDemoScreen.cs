/*
 * Plays a scrolling story as a fading popup. The story image starts below the viewport and rises
 * at 25 px per second over a fixed background. The screen exits when the image has scrolled fully
 * off the top, or on a mouse press.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using Valnebex.Xna.Toolkit.Components;

namespace Skylight.Screens
{
    class StoryDemoScreen : MyGameScreen
    {
        Texture2D texBackground;
        Texture2D texStory;

        /// <summary>
        /// Y is the distance scrolled, not a screen coordinate; Draw places the image at viewport
        /// height minus Y.
        /// </summary>
        Vector2 storyScrollPosition;

        public StoryDemoScreen(ContentManager preLoadedContent)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            IsPopup = true;

            texBackground = preLoadedContent.Load<Texture2D>("StoryDemoBG");
            texStory = preLoadedContent.Load<Texture2D>("Story");
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Horizontal centring needs the viewport, so it happens here rather than in the
            // constructor.
            storyScrollPosition = new Vector2(
                (GraphicsDevice.Viewport.Width - texStory.Width) / 2, 0);
        }

        protected override void HandleInput(GameTime gameTime)
        {
            base.HandleInput(gameTime);

            // This checks Pressed, not NewPressed, so a button that is still held also exits.
            if (Input.LeftButton == MouseButtonState.Pressed)
            {
                ExitScreen();
            }

        }

        protected override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Exits once Y passes image height plus viewport height, when the bottom edge has left
            // the top. For example, a 1000 px image on a 600 px viewport lasts 64 s.
            if (storyScrollPosition.Y < texStory.Height + GraphicsDevice.Viewport.Height)
                storyScrollPosition.Y += 25 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                ExitScreen();
        }

        protected override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = SpriteBatch;

            // Using TransitionAlpha as the alpha fades both images during the 0.5 s transitions.
            Color renderColor = new Color(255, 255, 255, TransitionAlpha);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(texBackground, Vector2.Zero, renderColor);
            sb.Draw(texStory,
                new Vector2(storyScrollPosition.X, GraphicsDevice.Viewport.Height - storyScrollPosition.Y),
                renderColor);
            sb.End();
        }
    }
}

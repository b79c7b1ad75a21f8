/*
 * Holds UI controls keyed by their Name and passes input, update and draw calls to each one in
 * collection order.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Skylight.UI
{
    internal class UIControlCollection : KeyedCollection<string, UIControl>
    {
        #region Protected Methods

        /// <summary>
        /// Name is the lookup key, so a second control with an existing Name is rejected by
        /// KeyedCollection with an exception.
        /// </summary>
        protected override string GetKeyForItem(UIControl item)
        {
            return item.Name;
        }

        #endregion

        #region Public Methods

        [CLSCompliant(false)]
        public void HandleInput(GameTime gameTime, InputManager input)
        {
            foreach (UIControl control in this)
                control.HandleInput(gameTime, input);
        }

        [CLSCompliant(false)]
        public void Update(GameTime gameTime)
        {
            foreach (UIControl control in this)
                control.Update(gameTime);
        }

        [CLSCompliant(false)]
        public void Draw(GameTime gameTime)
        {
            // A hovered button is held back and drawn after every other control so it appears on
            // top. If several buttons report IsOver, only the last one found is drawn at all.
            UIButton hoverButton = null;

            foreach (UIControl control in this)
            {
                if (control.IsOver && control as UIButton != null)
                {
                    hoverButton = control as UIButton;
                    continue;
                }

                control.Draw(gameTime);
            }

            if (hoverButton != null)
                hoverButton.Draw(gameTime);
        }

        #endregion
    }
}

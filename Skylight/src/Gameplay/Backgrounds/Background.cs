/*
 * Base for stage backdrops. Each instance opens its own content manager rooted at
 * "Content/Backgrounds" in the shared archive, and subclasses load their assets through it in
 * LoadContent. UnloadContent unloads that manager, and every stage must supply its own Update and
 * Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.Archive;

namespace Skylight.Gameplay.Backgrounds
{
    internal abstract class Background
    {
        #region Public Properties

        public ContentManager Content { get; private set; }

        #endregion

        #region Constructors

        public Background()
        {
            // Built per instance, so unloading one backdrop only affects what was loaded through
            // this manager.
            Content = new ArchiveContentManager(SkylightGame.Instance.Services,
                                                GlobalContentManager.Archive, "Content/Backgrounds");
        }

        #endregion

        #region Public Methods

        [CLSCompliant(false)]
        public virtual void LoadContent()
        {
        }

        [CLSCompliant(false)]
        public virtual void UnloadContent()
        {
            Content.Unload();
        }

        [CLSCompliant(false)]
        public abstract void Update(GameTime gameTime);

        [CLSCompliant(false)]
        public abstract void Draw(GameTime gameTime);


        #endregion
    }
}

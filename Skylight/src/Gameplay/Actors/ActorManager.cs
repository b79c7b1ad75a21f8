/*
 * Owns every actor in a play session: enemies and items in two lists, and the player, Torino, as
 * one object kept for the manager's lifetime. AddActor builds actors through the nested Factory,
 * links them to this manager and initializes them. Clear empties both lists and puts Torino back
 * at its start. Update runs enemies, then items, then Torino, and Draw renders them in the same
 * order, so Torino is drawn over the rest. Actors that turn inactive stay listed until the next
 * Update removes them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valnebex.Xna.Toolkit.Utilities;
using System;
using Valnebex.Xna.Extensions;
using Skylight.Runtime;

namespace Skylight.Gameplay.Actors
{
    class ActorManager
    {
        class Factory
        {
            public delegate Actor CreatorDelegate();

            public void RegisterCreator(ActorClass actorClass, CreatorDelegate creator)
            {
                // Dictionary.Add throws on a second registration for the same class.
                creators.Add(actorClass, creator);
            }

            public Actor Create(ActorClass actorClass)
            {
                // A class with no registered creator, including Torino, throws
                // KeyNotFoundException here.
                return creators[actorClass]();
            }

            Dictionary<ActorClass, CreatorDelegate> creators = new Dictionary<ActorClass, CreatorDelegate>();

            public Factory()
            {
                RegisterCreator(ActorClass.Ball, () => new Ball());
                RegisterCreator(ActorClass.BallBig, () => new BallBig());
                // Bird and BirdRight share one type; the flag picks the sprite class and the
                // flight direction.
                RegisterCreator(ActorClass.Bird, () => new Bird(true));
                RegisterCreator(ActorClass.BirdRight, () => new Bird(false));
                RegisterCreator(ActorClass.DarkHole, () => new DarkHole());
                RegisterCreator(ActorClass.Dosun, () => new Dosun());
                RegisterCreator(ActorClass.DosunBig, () => new DosunBig());
                RegisterCreator(ActorClass.Toge, () => new Toge());
                RegisterCreator(ActorClass.Ufo, () => new Ufo());
                RegisterCreator(ActorClass.Egg, () => new Egg());
                RegisterCreator(ActorClass.Star100, () => new Star100());
                RegisterCreator(ActorClass.Star300, () => new Star300());
            }
        }

        class ActorList<T> : List<T>
            where T : Actor
        {
            /// <summary>
            /// Actors found inactive during one Update are collected here and removed at the start
            /// of the next Update, since removing them from the list inside its own foreach would
            /// throw.
            /// </summary>
            List<T> removeList = new List<T>();

            public void Clear()
            {
                removeList.Clear();
                base.Clear();
            }

            public bool IsOverlapBlock(Block block, Point fieldLoc)
            {
                bool result = false;
                // Checks every actor with no early exit. The result is true when at least one of
                // them overlaps the block.
                ForEach(x =>
                    {
                        if (x.IsOverlapBlock(block, fieldLoc))
                        {
                            result = true;
                        }
                    });
                return result;
            }

            public void Update(GameTime gameTime)
            {
                foreach (T actor in removeList)
                {
                    Remove(actor);
                }
                removeList.Clear();

                foreach (T actor in this)
                {
                    // An actor that deactivates itself here is still drawn once more, until the
                    // next Update removes it.
                    actor.Update(gameTime);
                    if (!actor.IsActive)
                    {
                        removeList.Add(actor);
                    }
                }
            }

            public void Draw(GameTime gameTime)
            {
                var drawManager = Singleton<DrawManager>.Instance;
                // Each list gets its own batch. Point filtering on sampler 0 keeps the scaled-up
                // pixel sprites sharp instead of blurred.
                drawManager.Begin(BlendState.NonPremultiplied, SpriteSortMode.Deferred);
                drawManager.SetAllTextureFilter(0, TextureFilter.Point);
                foreach (T actor in this)
                {
                    actor.Draw(gameTime, drawManager);
                }
                drawManager.End();
            }
        }

        public GameplayManager GameplayManager
        {
            get;
            private set;
        }

        public Field Field
        {
            get;
            private set;
        }

        public Torino Torino
        {
            get;
            private set;
        }

        Factory factory = new Factory();
        ActorList<Enemy> enemies = new ActorList<Enemy>();
        ActorList<Actor> items = new ActorList<Actor>();

        public ActorManager(GameplayManager gameplayManager, Field field)
        {
            GameplayManager = gameplayManager;
            Field = field;

            // Torino is created once and reused across Clear calls. Its Field property reads
            // through ActorManager, so the link is set before Clear.
            Torino = new Torino();
            Torino.ActorManager = this;

            Clear();
        }

        public void Clear()
        {
            enemies.Clear();
            items.Clear();
            Torino.Init();
            // Starts at column 0, two rows above the view's bottom row.
            Torino.SetFieldMap(0, Field.View.Bottom - 2);
        }

        public Actor AddActor(ActorClass actorClass)
        {
            // Torino exists only as the single instance above, so requesting another is refused.
            if (actorClass == ActorClass.Torino) { throw new InvalidOperationException(); }

            var actor = factory.Create(actorClass);
            // Anything deriving from Enemy goes to the enemy list; all other actors count as
            // items.
            if (actor is Enemy)
            {
                enemies.Add(actor as Enemy);
            }
            else
            {
                items.Add(actor);
            }
            actor.ActorManager = this;
            // Init runs before the actor is returned, so the caller places it with SetFieldMap
            // afterwards. Enemy.Init resets the position to zero.
            actor.Init();

            return actor;
        }

        /// <summary>
        /// フィールドのブロック（`fieldBlocks`）のある座標にアクターが 1 つでもあるかどうかを判定します。
        /// </summary>
        /// <param name="block">判定を行う <see cref="Block"/>。</param>
        /// <param name="fieldLoc">マップ単位でのブロックのスクリーン上での座標。</param>
        /// <returns>ブロックの座標にアクターが 1 つでもある場合は <c>true</c>、ない場合は <c>false</c>。</returns>
        public bool IsOverlapBlock(Block block, Point fieldLoc)
        {
            if (enemies.IsOverlapBlock(block, fieldLoc)) { return true; }
            if (items.IsOverlapBlock(block, fieldLoc)) { return true; }
            // Torino is checked as well, so a block under the player also counts as occupied.
            if (Torino.IsOverlapBlock(block, fieldLoc)) { return true; }
            return false;
        }


        public void Update(GameTime gameTime)
        {
            // Enemies update before Torino, so their hit checks in a frame see Torino where the
            // previous frame left him.
            enemies.Update(gameTime);
            items.Update(gameTime);
            Torino.Update(gameTime);
        }

        public void Draw(GameTime gameTime)
        {
            enemies.Draw(gameTime);
            items.Draw(gameTime);

            var drawManager = Singleton<DrawManager>.Instance;
            // The player is drawn last, on top, outside the lists' batches, in a batch of his own.
            Torino.Draw(gameTime, drawManager);
        }
    }
}

/*
 * Loads one SpriteData per ActorClass value from the Gameplay content manager and serves it by
 * class. LoadContent must run before any Actor is constructed, because the Actor constructor reads
 * from the indexer. A second call throws, because Dictionary.Add rejects existing keys.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.SpriteTool;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Runtime;

namespace Skylight.Gameplay
{
    sealed class ActorSpriteDatabase : Singleton<ActorSpriteDatabase>
    {
        Dictionary<ActorClass, SpriteData> spriteData = new Dictionary<ActorClass, SpriteData>();

        ActorSpriteDatabase()
        { }

        public SpriteData this[ActorClass actorClass]
        {
            get { return spriteData[actorClass]; }
        }

        public void LoadContent()
        {
            ContentManager content = GlobalContentManager.GetContentManager("Gameplay");
            foreach (ActorClass ac in EnumHelper.GetValues<ActorClass>())
            {
                // Asset names follow ActorSprites/<enum name>.sprite; for example, Ball loads
                // ActorSprites/Ball.sprite.
                spriteData.Add(ac, content.Load<SpriteData>("ActorSprites/" + ac + ".sprite"));
            }
        }
    }
}

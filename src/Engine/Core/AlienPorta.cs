/*
 * Declares a level object that only draws one texture, loaded from the level content group, and
 * adds no behaviour beyond its base type.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using MelneTia.Engine.Core;

namespace MelneTia.Engine.Core
{
    class AlienPorta : Object2D
    {
        public AlienPorta() :
            base(Loader.LoadTexture("Objects/alienportaMeio", Loader.ContentGroup.LEVEL))
        {
        }
    }
}

/*
 * Contract for HUD widgets that GameHud updates and draws through its hudParts list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    abstract class HudPart
    {
        public abstract void Update();
        public abstract void Draw(SpriteBatch spriteBatch);
    }
}

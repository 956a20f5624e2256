/*
 * A Door drawn from a wood texture that is split into left and right halves: the left half shows
 * while localTransitioning is set and the right half otherwise. On Initialize it looks for another
 * Door with the same name and sets yi to that door's position offset by (32, 24).
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Objects
{
    class WoodDoor : Door
    {
        //--Constructors--
        public WoodDoor(Rectangle area, bool exitLookLeft, int doorType) : base(area, exitLookLeft)
        {
            texture = Loader.LoadTexture("Objects/wood_door", Loader.ContentGroup.LEVEL);
        }

        public override void Initialize()
        {
            // If several other doors share the name, the last one found sets yi.
            foreach (var door in Sandbox.Self.GetObjects<Door>())
            {
                if (door.name == name && door != this)
                    yi = door.Position + new Vector2(32, 24);
            }
            base.Initialize();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, new Rectangle(Position.intX(), Position.intY(), texture.Width / 2, texture.Height),
                             new Rectangle(localTransitioning ? 0 : texture.Width / 2, 0, texture.Width / 2, texture.Height),
                             Color.White);
        }
    }
}

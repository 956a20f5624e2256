/*
 * An invisible trigger area in the minecart stage. When a MinecartHero overlaps it, it launches a
 * MinecartFireball aimed at the area's centre from the chosen side, then stays quiet for 60
 * updates. Nothing is drawn, and it does not collide with solids, other signals, paths or kill
 * triggers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Events;

namespace MelneTia.Objects.GameObjects
{
    class MinecartFireballSignal : Object2D
    {
        bool _left;
        Rectangle _area;
        /// <summary>
        /// Counts down once per Update; while above zero, collisions are ignored.
        /// </summary>
        int _cooldown;
        public MinecartFireballSignal(bool left, Rectangle area) :base((Texture2D)null)
        {
            _area = area;
            _left = left;

            collidesWithSolid = false;
            ignoreCollisionWith.Add(typeof(MinecartFireballSignal));
            ignoreCollisionWith.Add(typeof(MinecartPath));
            ignoreCollisionWith.Add(typeof(MinecartKillTrigger));

        }

        public override void Update(GameTime gameTime)
        {
            if (_cooldown > 0)
                _cooldown--;
        }
        public override void OnCollide(Object2D otherObject)
        {
            if (_cooldown > 0)
                return;

            if(otherObject is MinecartHero)
            {
                CreateProjectile();
                // 60 updates pass before the next fireball, so a cart that stays inside the area
                // is shot at most once every 60 updates.
                _cooldown = 60;
            }
        }

        void CreateProjectile()
        {
            // Fixed damage of 4; the fireball computes its own start point 450 pixels from the
            // area centre.
            MinecartFireball fireball = new MinecartFireball(_left, 4, _area.Center.ToVector2());
            Scenes.Sandbox.Self.AddObject(fireball);
        }

        public override void CalculateCollisionBounds()
        {
            // The trigger area is exactly the configured rectangle; Position plays no part.
            collisionBounds = _area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

        }
    }
}

/*
 * Keeps a switch equal to whether the hero's bounds overlap a fixed rectangle, and draws that
 * rectangle in orange when debug drawing is on. The hero comes from Sandbox in Initialize, which
 * must run before Update.
 */
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class OnPositionCheck : Object2D
    {
        private Switch _trueSwitch;
        private Hero _hero;

        public OnPositionCheck(Rectangle rect, string switchTrue)
            : base(null)
        {
            _trueSwitch = SwitchManager.local.GetSwitch(switchTrue);
            collisionBounds = rect;
            collidesWithSolid = false;
            ignoresCollision = true;
            // Registers PunchArrow as a type to ignore for collision.
            ignoreCollisionWith.Add(typeof (PunchArrow));
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
        }

        public override void Update(GameTime gameTime)
        {
            bool heroNaAreaDoGamer = _hero.collisionBounds.Intersects(collisionBounds);
            // The switch is written only when the value changes; base.Update is not called here.
            if (_trueSwitch.value != heroNaAreaDoGamer)
            {
                _trueSwitch.value = heroNaAreaDoGamer;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Orange);
            }
        }

        /// <summary>
        /// Emptied so the constructor's rectangle stays the bounds.
        /// </summary>
        public override void CalculateCollisionBounds() { }
    }
}

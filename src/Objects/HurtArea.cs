/*
 * Damages the hero, kills any enemy that touches a rectangle, and draws a row of spike glows along
 * the rectangle's longer side. The glows are built once in the constructor and updated every
 * frame, but drawn only while the area is on screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class HurtArea : Object2D
    {
        int damage;
        Rectangle area;
        bool knock;
        bool isBossYetiRoom;

        List<SpikeGlow> glows;

        public HurtArea(Rectangle bounds, int damage, bool knockback, bool isBossYetiRoom)
            : base(null)
        {
            collidesWithSolid = false;
            collisionBounds = bounds;
            this.damage = damage;
            this.knock = knockback;
            this.area = bounds;
            this.spriteLayer = 4;
            this.isBossYetiRoom = isBossYetiRoom;
            ignoreCollisionWith.Add(typeof(HurtArea));
            ignoreCollisionWith.Add(typeof(Events.RiverKillTrigger));
            ignoreCollisionWith.Add(typeof(InvisibleWall));
            ignoreCollisionWith.Add(typeof(Events.Checkpoint));
             
            InstantiateGlow();
        }

        public void InstantiateGlow()
        {
            int increment = 25;
            // Glows run along the longer axis, one every 25 pixels starting 10 pixels in, and a
            // square area counts as vertical. For example, width 100 and height 20 give max 4, so
            // five glows sit at Left+10, 35, 60, 85 and 110.
            if (area.Width > area.Height)
            {
                int max = area.Width / increment;
                glows = new List<SpikeGlow>();
                for (int x = 0; x <= max; x++)
                {
                    Vector2 pos = new Vector2(10+area.Left + x * increment, area.Center.Y);
                    // True marks a horizontal glow; the vertical branch passes false.
                    SpikeGlow glow = new SpikeGlow(pos, true, 1.0f);
                    glows.Add(glow);
                }
                return;
            }
            else
            {
                int max = area.Height/ increment;
                glows = new List<SpikeGlow>();
                for (int x = 0; x <= max; x++)
                {
                    Vector2 pos = new Vector2(area.Center.X, 10+ area.Top + x * increment);
                    SpikeGlow glow = new SpikeGlow(pos, false, 1.0f);
                    glows.Add(glow);
                }
            }

        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = area;
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                // Hurt reports whether damage actually landed, and in the yeti boss room a landed
                // hit clears the boss achievement flag.
                bool hurt = (otherObject as Hero).Hurt(damage, collisionBounds, knock, false, 1, "", false, false);
                if (isBossYetiRoom && hurt) {
                    Objects.Enemies.YetiBoss.willEarnAchievement = false;
                }
            }
            if (otherObject is Objects.Enemies.Enemy)
            {
                (otherObject as Objects.Enemies.Enemy).Hurt(10000, 0);
                if (otherObject is Objects.Enemies.Penguin)
                {
                    (otherObject as Objects.Enemies.Penguin).soundlessDeath = true;
                }
            }
            base.OnCollide(otherObject);

        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // onScreen gates only the drawing; Update keeps ticking the glows while they are off
            // screen.
            if (onScreen)
            {
                for (int i = 0; i < glows.Count; i++)
                {
                    glows[i].Draw(spriteBatch);
                }
            }
            base.Draw(spriteBatch);
        }
        /// <summary>
        /// base.Update is not called, so only the glows advance.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < glows.Count; i++)
            {
                glows[i].Update(gameTime);
            }
        }
    }
}

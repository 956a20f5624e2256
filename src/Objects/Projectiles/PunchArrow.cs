/*
 * Arrow projectile that, when it hits the hero, the shield, certain platforms, walls and turrets,
 * or a tile, enters a dying fall instead of going through normal collision. It reverses and slows
 * its horizontal speed, gets a random vertical kick and spin, then falls under half gravity while
 * fading. The dedAnimation flag is shared by every handler, so the bounce setup runs once and
 * later hits only damp the motion. Base detonation and generic collision are skipped while dying,
 * and PostUpdate decides removal from counter.
 */
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Events;
using MelneTia.Objects.Platforms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Projectiles
{
    internal class PunchArrow : Projectile
    {
        /// <summary>
        /// Frames spent dying. It only advances while dedAnimation is set: fading starts past 50
        /// and removal past 60.
        /// </summary>
        private int counter;
        private bool dedAnimation;
        /// <summary>
        /// Added to Rotation every dying frame and first drawn between -15 and 15.
        /// </summary>
        private float rotationVelocity;

        public PunchArrow(Vector2 velocity, int damage, Texture2D texture, Point sizev) : base(
            velocity, damage, texture, sizev)
        {
            drawOffset.X = -11;
            lowPriority = true;
            spriteLayer = 3;
            SoundManager.CreateSound("Arrow_Hit", "Content/Sound/Level 1/arrow_hit.ogg",
                FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("shieldBlock", "Content/Sound/heroi/shieldBlock.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ignoredTypes.Add(typeof(CustomMarker));
            ignoredTypes.Add(typeof(OnPositionCheck));
            ignoredTypes.Add(typeof(MelneTia.Objects.Enemies.Barrel));
        }

        public void killObject()
        {
            kill = true;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateFeedback();
            base.Update(gameTime);
        }

        private void UpdateFeedback()
        {
            if (dedAnimation)
            {
                // Once dying, the arrow stops interacting with the hero.
                ignoredTypes.Add(typeof (Hero));
                velocity.Y += Physics.gravity.Y/2;
                Rotation += rotationVelocity;
                // Alpha drops 0.1 on each frame with counter 51 through 60, 1.0 in total by the
                // time counter passes 60.
                if (counter > 50)
                    alpha -= 0.1f;
                counter++;
            }
        }

        public override void PostUpdate()
        {
            // For the first 60 dying frames, any kill set elsewhere is undone. At exactly 60 kill
            // is left unchanged, and above 60 removal is forced.
            if (dedAnimation && counter < 60)
                kill = false;
            else if (dedAnimation && counter > 60)
                kill = true;
        }

        public override void OnCollideShield(Hero hero)
        {
            // Keeps the setup to one time. For example, velocity.X 6 becomes between -1.8 and
            // -2.4.
            if (!dedAnimation)
            {
                SoundManager.PlaySound("shieldBlock", false, ChannelGroupManager.SceneFX).setVolume(0.4f);
                dedAnimation = true;
                velocity.X = -velocity.X;
                velocity.X *= RNG.NextFloat(0.3f, 0.4f);
                rotationVelocity = RNG.NextFloat(-15, 15);
                velocity.Y = RNG.NextFloat(-1.5f, 0);
                base.OnCollideShield(hero);
            }
        }

        public override void OnCollideHero(Hero hero)
        {
            // Same bounce as a shield block, but with the hit sound. base.OnCollideHero still runs
            // on every call, dying or not.
            if (!dedAnimation)
            {
                dedAnimation = true;
                SoundManager.PlaySound("Arrow_Hit", false, ChannelGroupManager.SceneFX).setVolume(0.4f);
                velocity.X = -velocity.X;
                velocity.X *= RNG.NextFloat(0.3f, 0.4f);
                rotationVelocity = RNG.NextFloat(-15, 15);
                velocity.Y = RNG.NextFloat(-1.5f, 0);
                base.OnCollideShield(hero);
            }
            base.OnCollideHero(hero);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Only these types bounce the arrow. The first hit allows a stronger vertical kick, up
            // to -2. Later hits scale X to 30-40% and flip Y to 40-65% of its size.
            if (otherObject is FloatingPlatform || otherObject is BrickPlatform || otherObject is InvisibleWall || otherObject is Enemies.TotemTurret)
            {
                if (!dedAnimation)
                {
                    dedAnimation = true;
                    rotationVelocity = RNG.NextFloat(-15, 15);
                    velocity.Y = RNG.NextFloat(-2, 0);
                    velocity.X = -velocity.X;
                    velocity.X *= RNG.NextFloat(0.3f, 0.4f);
                }
                else
                {
                    velocity.X *= RNG.NextFloat(0.3f, 0.4f);
                    velocity.Y *= RNG.NextFloat(-0.4f, -0.65f);
                    rotationVelocity *= RNG.NextFloat(-1.1f, 1.1f);
                }
            }
            // Generic collision only happens while the arrow is still flying.
            if (!dedAnimation)
                base.OnCollide(otherObject);
        }

        public override void Detonate()
        {
            // Keeps base detonation from ending the falling animation early.
            if (!dedAnimation)
                base.Detonate();
        }

        public override void OnCollide(Tile tile)
        {
            // The first tile hit starts the fall, and the return skips base tile handling for that
            // hit.
            if (!dedAnimation)
            {
                dedAnimation = true;
                if (onScreen)
                {
                    SoundManager.PlaySound("Arrow_Hit", false, ChannelGroupManager.SceneFX)
                        .setVolume(0.5f);
                }
                velocity.X = -velocity.X;
                velocity.X *= RNG.NextFloat(0.3f, 0.4f);
                rotationVelocity = RNG.NextFloat(-15, 15);
                velocity.Y = RNG.NextFloat(-1.5f, 0);
                return;
            }
            // On later solid tile hits the X factor between -0.5 and 0.8 may reverse or keep
            // direction. Y always reverses, for example 3 becomes between -1.2 and -1.95.
            if (tile.solid || tile.semiSolid)
            {
                velocity.X *= RNG.NextFloat(-0.5f, 0.8f);
                velocity.Y *= RNG.NextFloat(-0.4f, -0.65f);
                rotationVelocity *= RNG.NextFloat(-1.1f, 1.1f);
            }
            base.OnCollide(tile);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}

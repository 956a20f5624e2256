/*
 * A bridge platform that shakes and sheds debris after being triggered, breaks 40 updates later,
 * and then falls. It is triggered by the hero standing on it when it has no condition switch, or
 * by Trigger. While it is triggered, Update alternates debris between the two ends and then calls
 * Crack, which bursts particles, sets the optional target switch and starts the fall timer. Draw
 * picks the intact or broken row of a two-row texture.
 */
namespace MelneTia.Objects.GameObjects
{
    using System.Collections.Generic;
    using MelneTia.Core;
    using MelneTia.Engine.Core.Particles;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Enemies;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class CollapsingBridge : DynamicObject
    {
        private bool triggered = false;
        private bool cracked = false;
        private int counter;
        private Switch condition;
        private List<Rectangle> particleTexturesSources;
        private Switch targetSwitch;
        
        public CollapsingBridge(string condition, bool isLarge, string targetSwitch) : base(Loader.LoadTexture("Objects/7/collapsingBridge"+(isLarge ? "L" : ""), Loader.ContentGroup.LEVEL))
        {
            // Small bridges swap to an alternate texture when nextStage is 2; the debris sources
            // below are cut from whichever texture ends up chosen.
            if(!isLarge && Sandbox.Self.nextStage == 2)
                texture = Loader.LoadTexture("Objects/7/collapsingBridgeAlt", Loader.ContentGroup.LEVEL);
            // With a non-empty condition name, standing on the bridge no longer triggers it; only
            // Trigger does.
            if(condition != "")
                this.condition = SwitchManager.local.GetSwitch(condition);
            isSolid = true;
            collidesWithSolid = false;
            ApplyGravity = false;
            setOrigin(0, 0);
            SoundManager.CreateSound("Chao quebrando", "Content/Sound/Level 7/Chao quebrando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            if(!string.IsNullOrEmpty(targetSwitch))
                this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            // Source rectangles that each debris particle picks from at random.
            particleTexturesSources = texture.ShatterSource(8, 8);
        }

        public override void Update(GameTime gameTime)
        {
            if(cracked)
            {
                counter++;
                // Crack reset counter to 0, so gravity turns on from the 41st update after the
                // crack, with half of Physics.gravity.Y taken off the vertical velocity on each of
                // those updates.
                if(counter > 40)
                {
                    ApplyGravity = true;
                    Velocity.Y -= Physics.gravity.Y / 2;
                }
            }
            else if(triggered)
            {
                counter++;
                // Debris falls on counts 1 to 39 and the crack happens on the 40th, after which
                // counter restarts at 0 to time the fall.
                if(counter >= 40)
                {
                    SoundManager.PlaySceneSoundFX("Chao quebrando", false);
                    Crack();
                    counter = 0;
                }
                else if(counter % 2 == 0)
                {
                    Particle p = new Particle(texture, Position + new Vector2(16 +  RNG.NextFloat(-16, 16), 16));
                    p.acceleration = new Vector2(0, 0.02f);
                    p.velocity = new Vector2(RNG.NextFloat(-0.25f, 0.25f), RNG.NextFloat(-0.75f, 1.5f));
                    p.alphaDecay = 0.02f + RNG.NextFloat(-0.005f, 0.005f);
                    p.rotation = RNG.NextFloat(-0.75f, 0.75f) * 0.3f;         
                    p.ChangeSourceRect(particleTexturesSources.GetRandomElement(RNG.rand));                   
                    Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
                }
                else
                {
                    Particle p = new Particle(texture, Position + new Vector2(texture.Width - 16 +  RNG.NextFloat(-16, 16), 16));
                    p.acceleration = new Vector2(0, 0.02f);
                    p.velocity = new Vector2(RNG.NextFloat(-0.25f, 0.25f), RNG.NextFloat(-0.75f, 1.5f));
                    p.alphaDecay = 0.02f + RNG.NextFloat(-0.005f, 0.005f);
                    p.rotation = RNG.NextFloat(-0.75f, 0.75f) * 0.3f;                   
                    p.ChangeSourceRect(particleTexturesSources.GetRandomElement(RNG.rand));
                    Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
                }
            }
            base.Update(gameTime);
        }

        void Crack()
        {
            // 24 pairs give 48 pieces from points 32 pixels in from each end; the right-hand
            // pieces only start moving downward (0.75 to 1.5), while the left-hand ones can start
            // upward.
            for(int i = 0; i < 24; ++i)
            {
                Particle p = new Particle(texture, Position + new Vector2(32, 16));
                Particle p2 = new Particle(texture, Position + new Vector2(texture.Width - 32, 16));
                p.ChangeSourceRect(particleTexturesSources.GetRandomElement(RNG.rand));
                p2.ChangeSourceRect(particleTexturesSources.GetRandomElement(RNG.rand));
                p.acceleration = new Vector2(0, 0.02f);
                p.velocity = new Vector2(RNG.NextFloat(-1.25f, 1.25f), RNG.NextFloat(-0.75f, 1.5f));
                p.alphaDecay = 0.02f + RNG.NextFloat(-0.005f, 0.005f);
                p.rotation = RNG.NextFloat(-0.75f, 0.75f) * 0.2f;
                p2.acceleration = new Vector2(0, 0.02f);
                p2.velocity = new Vector2(RNG.NextFloat(-1.25f, 1.25f), RNG.NextFloat(0.75f, 1.5f));
                p2.alphaDecay = 0.02f + RNG.NextFloat(-0.005f, 0.005f);
                p2.rotation = RNG.NextFloat(-0.75f, 0.75f) * 0.2f;
                Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
                Sandbox.Self.particleLayers[2].AddSimpleParticle(p2);
            }
            // The target switch, if any, turns on at the moment of the crack, not when the bridge
            // was first triggered.
            if(targetSwitch != null)
                targetSwitch.value = true;
            cracked = true;
        }

        public override void CalculateCollisionBounds()
        {
            // The box leaves out 32 pixels at each end and is one 32-pixel row high, matching one
            // row of the texture.
            collisionBounds = new Rectangle(Position.intX() + 32, Position.intY(), texture.Width - 64, 32);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is Hero && (otherObject as Hero).PointCast(Facing.DOWN, this) && condition == null)
                triggered = true;
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 offset = Vector2.Zero;
            // The shake is vertical only, up to one pixel, and lasts only during the countdown.
            if(triggered && !cracked)
                offset = new Vector2(RNG.NextFloat(0, 0), RNG.NextFloat(-1, 1));
            // The texture holds two 32-pixel rows, with the intact bridge on top and the broken
            // one below.
            if(cracked)
                spriteBatch.Draw(texture, Position, new Rectangle(0, 32, texture.Width, 32), Color.White);
            else
                spriteBatch.Draw(texture, Position + offset, new Rectangle(0, 0, texture.Width, 32), Color.White);
        }

        /// <summary>
        /// Trigger arms the bridge whether or not it has a condition.
        /// </summary>
        public override void Trigger()
        {
            triggered = true;
            base.Trigger();
        }
    }
}

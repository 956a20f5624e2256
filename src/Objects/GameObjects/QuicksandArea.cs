/*
 * Turns a rectangle into sinking ground. Any DynamicObject touching it is marked as on ground and
 * its vertical speed is damped to keep it near the surface. A sinking animation with a looping
 * sound follows the object. One AreiaEffect per touching object is kept in a list, and OnCollide
 * marks it updated on each frame of contact. PostUpdate sinks, silences and removes the effects
 * whose object has stopped touching. World 4 registers different sound files under the same sound
 * names, so the rest of the code never checks the world for audio.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using DumaCommon.Engine.Tilemap;
using MelneTia.Objects.Events;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects.GameObjects
{
    class QuicksandArea : Object2D
    {
        Rectangle area;

        List<AreiaEffect> animations;

        public QuicksandArea(Rectangle area) : base(null)
        {
            this.area = area;

            // Not solid, so objects can sink into it, yet it still counts as ground.
            this.isSolid = false;
            this.isGround = true;

            this.animations = new List<AreiaEffect>();

            if(Sandbox.Self.currentWorld != 4)
            {
                SoundManager.CreateSound("Afundando na lama", "Content/Sound/Level 2/Afundando na lama.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                SoundManager.CreateSound("Pisando da lama 1", "Content/Sound/Level 2/Pisando da lama 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("Pisando da lama 2", "Content/Sound/Level 2/Pisando da lama 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            }
            else
            {
                SoundManager.CreateSound("Afundando na lama", "Content/Sound/Level 4/Areia_idle.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                SoundManager.CreateSound("Pisando da lama 1", "Content/Sound/Level 4/Caindo na areia.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("Pisando da lama 2", "Content/Sound/Level 4/Caindo na areia.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            }

            this.spriteLayer = 3;

            this.ignoreCollisionWith.Add(typeof(KillTrigger));
        }

        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = this.area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (var a in animations)
            {
                a.Draw(spriteBatch);
            }

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.LightYellow);
            }

            
        }

        public override void OnCollide(Object2D otherObject)
        {
            
            if (otherObject is DynamicObject)
            {
                if(otherObject == Sandbox.Self.hero)
                {
                    Hero h = Sandbox.Self.hero;
                    // While inside, the hero is slowed and has its double jump restored.
                    h.slowed = true;
                    h.canDoubleJump = true;
                }
                (otherObject as DynamicObject).OverrideOnGround = true;
                var obj = otherObject as DynamicObject;

                // Plays the landing sound only for a noticeable fall onto a visible object, and
                // the random number picks which "Pisando da lama" variant plays.
                if(obj.Velocity.Y > 1 && otherObject.onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Pisando da lama " + RNG.NextInt(1, 3), false);
                }

                // Three cases keep the object floating near the surface. A fall faster than 0.3 is
                // capped at 0.3, and rising is braked by 0.175 per collision. A speed from 0 to
                // 0.3 gets a -0.1 lift, e.g. 0.2 becomes 0.1.
                if(obj.Velocity.Y > 0.3f)
                {
                    obj.Velocity.Y = 0.3f;
                }
                else if(obj.Velocity.Y < 0)
                {
                    obj.Velocity.Y += 0.175f;
                }
                else
                {
                    obj.Velocity.Y -= 0.1f;
                }

                

                AreiaEffect a = getAreiaEffect(otherObject as DynamicObject);
                // The animation rides the area's top edge at the object's X.
                a.position = new Vector2(otherObject.Position.X, this.area.Top);
                a.Update();
                // Depth of the object's centre below the top, as a fraction of its own height
                // times 4, e.g. a centre 8 pixels below the top with height 32 gives 1.
                a.yOffset = (otherObject.collisionBounds.Center.Y - this.area.Top) / (float)otherObject.collisionBounds.Height * 4;
                // Marks the effect as touched this frame so PostUpdate keeps it alive.
                a.updated = true;
            }
        }

        private AreiaEffect getAreiaEffect(DynamicObject otherObject)
        {
            // Matches on the object reference, so each object has at most one effect.
            for(int i = 0; i < animations.Count; i++)
            {
                if (otherObject == animations[i].obj)
                    return animations[i];
            }
            Animation a = new Animation(Loader.Load<Texture2D>("Objects/areia_movedica" + (Sandbox.Self.currentWorld == 4 ? "_deserto" : ""), Loader.ContentGroup.LEVEL));
            a.AddAnimation("default", a.spriteSheet.Width / 4, a.spriteSheet.Height, 4, 5, Animation.LoopType.InfiniteLoop);
            a.SetAnimation("default", false);
            // Only an area that is on screen starts the sinking sound for a new effect.
            var areiaEffect = new AreiaEffect(otherObject, a, otherObject.Position, this.onScreen);
            animations.Add(areiaEffect);
            
            return areiaEffect;
        }

        public override void PostUpdate()
        {
            for (int i = 0; i < animations.Count; i++)
            {
                // An effect not touched since the last PostUpdate sinks by 0.1 per frame. Once its
                // offset passes 4, its sound is stopped and the effect is dropped.
                if (!animations[i].updated)
                {
                    animations[i].yOffset += 0.1f;
                    if (animations[i].yOffset > 4)
                    {
                        if (animations[i].afundando.hasHandle())
                        {
                            animations[i].afundando.stop();
                        }
                        animations.RemoveAt(i);
                        continue;
                    }
                }
                // Cleared so that OnCollide on the next frame must mark it again for the effect to
                // survive.
                animations[i].updated = false;
            }
        }

    }

    class AreiaEffect
    {
        public Vector2 position;
        public Animation animation;
        public bool updated;
        public DynamicObject obj;
        /// <summary>
        /// Starts at -4, which Draw turns into the highest drawn position and full sinking volume.
        /// </summary>
        public float yOffset = -4;
        public FMOD.Channel afundando;

        public AreiaEffect(DynamicObject obj, Animation animation, Vector2 position, bool onScreen)
        {
            this.obj = obj;
            this.position = position;
            this.animation = animation;
            this.updated = true;

            if (onScreen)
            {
                this.afundando = SoundManager.PlaySceneSoundFX("Afundando na lama", false);
            }
        }

        public void Update()
        {
            this.animation.Update();
        }

        public void Draw(SpriteBatch sb)
        {
            
            // Maps yOffset to a drawn offset between -4 and 4, e.g. -4 or below gives -4, 1 gives
            // -2, and 4 or above gives 4.
            var yOff = MathHelper.Clamp(yOffset * 2 - 4,-4,4);

            if (afundando.hasHandle())
            {
                // Volume falls as the effect sinks: an offset of -4 gives 1, -2 gives 0.5, and 0
                // or more gives 0.
                float v = MathHelper.Clamp(yOff / 4 * -1, 0f, 1f);
                afundando.setVolume(v * 1f);
            }

            // Shifts the sprite 18 pixels left of the tracked X and applies the sink offset plus
            // one pixel.
            animation.Draw(sb, position + new Vector2(-18,(int)yOff + 1));
        }
    }

}

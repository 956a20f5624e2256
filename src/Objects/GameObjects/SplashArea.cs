/*
 * Makes splashes at a water surface given as a rectangle, which also serves as its collision
 * bounds. OnCollide records each newly entering object, sprays particles and, for falling dynamic
 * objects, starts a splash animation. Update sprays again and forgets an object once its bounds
 * leave the area, so its next entry splashes anew. Splash animations live in a list that this
 * object advances and draws. Each one plays a sound on creation when the splashing object is a
 * hero or enemy inside the camera view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class SplashArea : Object2D
    {
        public Rectangle Area;
        /// <summary>
        /// Objects currently inside Area. Being in this list is what makes OnCollide splash only on
        /// entry.
        /// </summary>
        List<Object2D> _collidingObjects;

        List<SplashEffect> _animations;

        /// <summary>
        /// When true, entries spray particles only, with no splash animation or sound.
        /// </summary>
        bool _particleOnly;

        public SplashArea(Rectangle area, bool particleOnly = false)
            : base(null)
        {
            Area = area;
            _particleOnly = particleOnly;
            _collidingObjects = new List<Object2D>();

            _animations = new List<SplashEffect>();

            collidesWithSolid = false;

            SoundManager.CreateSound("Spash pequeno", "Content/Sound/All/Splash pequeno.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Spash grande", "Content/Sound/All/Splash grande.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Other water, splash and river-kill volumes never register as entering objects.
            ignoreCollisionWith.Add(typeof(WaterArea));
            ignoreCollisionWith.Add(typeof(SplashArea));
            ignoreCollisionWith.Add(typeof(Events.RiverKillTrigger));
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < _collidingObjects.Count; i++)
            {
                // An object whose bounds no longer intersect Area has left. It splashes on the way
                // out and is dropped from the list.
                if (!_collidingObjects[i].collisionBounds.Intersects(Area))
                {
                    gerenateParticles(_collidingObjects[i]);
                    _collidingObjects.RemoveAt(i);
                }
            }

            // Iterates from the end so RemoveAt doesn't shift entries not yet visited. Each splash
            // is pinned to 4 pixels above the surface and removed once its single playback
            // finishes.
            for (int i = _animations.Count; i > 0; i--)
            {
                var anim = _animations[i - 1];

                anim.Update();
                anim.position.Y = Area.Top - 4;

                if (anim.animation.currentAnimation.isFinished)
                {
                    _animations.RemoveAt(i - 1);
                }
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            if (_collidingObjects.Contains(otherObject) == false)
            {
                _collidingObjects.Add(otherObject);
                gerenateParticles(otherObject);

                if (!_particleOnly && otherObject is DynamicObject)
                    generateAnimation(otherObject as DynamicObject);
            }
        }

        void generateAnimation(DynamicObject otherObject)
        {
            // Allows at most one splash animation per object at a time.
            for (int i = 0; i < _animations.Count; i++)
                if (otherObject == _animations[i].obj)
                    return;

            // Needs a downward speed of at least 1, so rising or slowly drifting objects make no
            // splash animation.
            if (otherObject.Velocity.Y < 1)
                return;

            Animation ani = new Animation(Loader.Load<Texture2D>("Objects/splash2", Loader.ContentGroup.LEVEL));
            // The sheet holds 8 equal frames side by side, played once.
            ani.AddAnimation("default", ani.spriteSheet.Width/8, ani.spriteSheet.Height, 8, 4, Animation.LoopType.LoopOnce, 0, 0);
            ani.SetAnimation("default", false);

            // The splash X leads the object by five frames of horizontal speed: an object at X 100
            // moving 2 per frame gets its splash at 110.
            _animations.Add(new SplashEffect(otherObject, ani, new Vector2(otherObject.Position.X + (otherObject.Velocity.X * 5), Area.Top - 4)));
        }

        /// <summary>
        /// Sprays 8 particles at random x positions within the object's horizontal span, and none
        /// when that span has negative width.
        /// </summary>
        public void gerenateParticles(Object2D otherObject)
        {
            for (int i = 0; i < 8; i++)
            {
                var vx = RNG.NextFloat(-2, 2);

                if (otherObject.collisionBounds.Left <= otherObject.collisionBounds.Right)
                {
                    // Particles start at this area's top edge, which equals Area.Top because
                    // CalculateCollisionBounds copies Area.
                    var position = new Vector2(RNG.NextInt(otherObject.collisionBounds.Left, otherObject.collisionBounds.Right), collisionBounds.Top);
                    // Each particle rises with a vertical speed drawn from (-1.8, -1) and a
                    // sideways speed from (-2, 2). A sideways acceleration of -4% of that speed
                    // opposes it, gravity adds 0.1, and alpha fades by 0.05 per update, so a
                    // particle lasts about 20 updates.
                    var particle = new Engine.Core.Particles.AnimatedParticle(Loader.LoadTexture("Particles/spriticula", Loader.ContentGroup.LEVEL), position, 2, 8, Animation.LoopType.FixedLastFrame)
                    {
                        alpha = 1,
                        alphaDecay = 0.05f,
                        velocity = new Vector2(vx, RNG.NextFloat(-1.8f, -1f)),
                        acceleration = new Vector2(-(vx * .04f), .1f),
                    };

                    Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _animations.Count; i++)
            {
                _animations[i].Draw(spriteBatch);
            }
            base.Draw(spriteBatch);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = Area;
        }
    }

    /// <summary>
    /// One splash animation tied to the object that caused it. SplashArea uses the object reference
    /// to avoid duplicate splashes.
    /// </summary>
    class SplashEffect
    {
        public Vector2 position;
        public Animation animation;
        public bool updated = true;
        public DynamicObject obj;

        public SplashEffect(DynamicObject obj, Animation animation, Vector2 position)
        {
            this.obj = obj;
            this.position = position;
            this.animation = animation;
        
            Rectangle rect = Sandbox.Self.camera.GetCameraBounds();

            // Sound plays only for hero or enemy splashes whose start position is inside the
            // camera bounds. A downward speed above 7 picks the large splash: 8 plays the large
            // sound, 5 the small one.
            if (obj is Hero || obj is Enemy)
            {
                if (rect.Contains(position.ToPoint()))
                {
                    if (obj.Velocity.Y > 7)
                        SoundManager.PlaySceneSoundFX("Spash grande", false).setVolume(0.76f);
                    else
                        SoundManager.PlaySceneSoundFX("Spash pequeno", false).setVolume(0.76f);
                }
            }
        }

        public void Update()
        {
            animation.Update();
        }

        public void Draw(SpriteBatch sb)
        {
            // Drawn 25 pixels left and 20 up from the stored position.
            animation.Draw(sb, position + new Vector2(-25, -20)); 
        }
    }
}

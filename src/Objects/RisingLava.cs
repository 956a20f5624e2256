/*
 * Draws and moves a full-width lava sheet that climbs toward a TargetHeight set by the spider
 * boss, shaking the camera while it rises. Each update it also places a dummy object that the boss
 * links the camera to, may throw an ember, and keeps its light on the surface. Collision reacts
 * only to objects inside a smaller inner rectangle. A hero there is hurt, held as dead for 120
 * updates, then returned to the boss's current spawn point. Other enemies are hurt for 9999, and
 * other dynamic objects just splash.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects
{
    internal class RisingLava : Object2D, ILightSource
    {
        public RisingLava(SpiderBoss spiderBoss) : base(Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL))
        {
            this._spiderBoss = spiderBoss;
            this.dummyObject = new Object2D(null);
            base.ignoreCollisionWith.Add(typeof(BoomerangProjectile));
            this._anim = new Animation(Loader.LoadTexture("Enemies/bossSpider/lava_anim", Loader.ContentGroup.LEVEL));
            this._anim.AddAnimationC("lava", 32, 14, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            this._anim.SetAnimation("lava", false);
            this.spriteLayer = 4;
            this.collidesWithSolid = false;
            this.isSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            this._anim.Update();
            this.HoldHero();
            // The camera target sits at the horizontal center of the outer bounds, 136 above Y;
            // with Y at 6222 and bounds 1280 wide starting at 0, that is (640, 6086).
            this.dummyObject.Position = new Vector2((float)this.collisionBounds.Center.X, this.Position.Y - 160f + 24f);
            // The lava rises only while its Y is greater than TargetHeight. Reaching the target
            // refills _delay to 180, so each new target waits 180 updates before movement starts.
            // Stepping aims 24 past the target, but this check ends the rise once Y no longer
            // exceeds TargetHeight.
            if (this.Position.Y > this.TargetHeight)
            {
                this._delay--;
                if (this._delay <= 0)
                {
                    this.Position.Y = this.Position.Y.StepTowards(this.TargetHeight - 24f, 0.66f);
                    Sandbox.Self.cameraManager.ShakeCamera(1, 1f, false, false);
                }
            }
            else
            {
                this._delay = 180;
            }
            if (RNG.NextBool(0.1f))
            {
                Particle particle = new Particle(Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL), new Vector2(RNG.NextFloat((float)this.collisionBounds.Left, (float)this.collisionBounds.Right), (float)this.collisionBounds.Top));
                particle.alpha = 3f;
                particle.velocity = RNG.NextVector2(-2f, 2f, -4.25f, -2f);
                particle.acceleration = new Vector2(0f, 0.12f);
                particle.color = Color.DarkOrange * 0.7f;
                particle.scale = (float)RNG.NextInt(1, 4);
                particle.alphaDecay = 0.02f;
                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }
            this.UpdateLight();
            base.Update(gameTime);
        }

        /// <summary>
        /// Both rectangles span the full 1280 width and follow Y. With Y at 6222 the outer bounds
        /// start at 6157 and are 365 tall; the inner rectangle starts at 6230 and is 300 tall. The
        /// engine tests the outer one, and OnCollide then ignores anything that misses the inner
        /// one.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = new Rectangle(0, this.Position.intY() - 65, 1280, 365);
            this._internalRect = new Rectangle(0, this.Position.intY() + 8, 1280, 300);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (!otherObject.collisionBounds.Intersects(this._internalRect))
            {
                return;
            }
            // A hero is caught only while no earlier catch is still held. Each splash pair goes 16
            // pixels beyond the object's sides at the inner rectangle's top, with the flag true
            // for the right one.
            if (otherObject is Hero && !this._damagingHero)
            {
                this._hero = (otherObject as Hero);
                this.LockHero();
                this._collidingWith.Add(otherObject);
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Left - 16), (float)this._internalRect.Top), false));
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Right + 16), (float)this._internalRect.Top), true));
                return;
            }
            // Other enemies, except the boss, are hurt once and remembered in _collidingWith, so
            // later overlaps neither hurt nor splash again.
            if (otherObject is Enemy && !(otherObject is SpiderBoss) && !this._collidingWith.Contains(otherObject))
            {
                (otherObject as Enemy).Hurt(9999, 0);
                this._collidingWith.Add(otherObject);
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Left - 16), (float)this._internalRect.Top), false));
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Right + 16), (float)this._internalRect.Top), true));
                return;
            }
            if (otherObject is DynamicObject && !this._collidingWith.Contains(otherObject))
            {
                this._collidingWith.Add(otherObject);
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Left - 16), (float)this._internalRect.Top), false));
                Sandbox.Self.AddObject(new LavaSplash(new Vector2((float)(otherObject.collisionBounds.Right + 16), (float)this._internalRect.Top), true));
            }
            base.OnCollide(otherObject);
        }

        private void LockHero()
        {
            // Deals 4 damage first. If the hero survives, it is frozen and shown dead for the
            // 120-update hold that HoldHero counts down; otherwise it is flagged for removal.
            // DedSword is added either way.
            this._hero.Hurt(4, Rectangle.Empty, false, true, 1f, "", false, false);
            if (this._hero.currentHP > 0)
            {
                this._damagingHero = true;
                this._hero.LockHero();
                this._hero.IgnoreHeroBlink = true;
                this._countToReleaseHero = 120;
                this._hero.fakingDeath = true;
                this._hero.animation.SetAnimation("ded", false);
            }
            else
            {
                this._hero.kill = true;
            }
            Sandbox.Self.AddObject(new DedSword(this._hero));
        }

        private void HoldHero()
        {
            if (!this._damagingHero)
            {
                return;
            }
            // The counter is tested before it drops, so from 120 the hero is held for 120 calls
            // and released on the 121st. Velocity is zeroed on 119 of them.
            if (this._countToReleaseHero-- <= 0)
            {
                this.UnlockHero();
                return;
            }
            if (this._countToReleaseHero > 0)
            {
                this._hero.Velocity = Vector2.Zero;
            }
        }

        private void UnlockHero()
        {
            // Moves the hero to the boss's first remaining spawn area and recalculates its bounds
            // there. _damagingHero is cleared last, so the next contact can catch the hero again.
            SpiderSpawnArea heroSpawnPoint = this._spiderBoss.GetHeroSpawnPoint();
            this._hero.Position = heroSpawnPoint.GetRespawnPoint();
            if (heroSpawnPoint.FacingLeft)
            {
                Sandbox.Self.hero.animation.flip = SpriteEffects.FlipHorizontally;
            }
            this._hero.UnlockHero();
            this._hero.IgnoreHeroBlink = false;
            this._hero.animation.alpha = 1f;
            this._hero.CalculateCollisionBounds();
            this._countToReleaseHero = 0;
            this._hero.BlinkHero(135);
            this._hero.OnWater = false;
            this._hero.fakingDeath = false;
            this._hero.ChangeState("idle", false);
            this._damagingHero = false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Forty 32-pixel animation frames tile the 1280-pixel width along the surface, with a
            // tinted body 240 tall drawn from 14 below Y.
            for (int i = 0; i < 40; i++)
            {
                this._anim.Draw(spriteBatch, new Vector2((float)(32 * i), this.Position.Y));
            }
            spriteBatch.Draw(this.texture, new Rectangle(0, this.Position.intY() + 14, 1280, 240), new Color(255, 227, 28));
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Orange);
                spriteBatch.DrawRectangle(this._internalRect, Color.OrangeRed);
            }
            base.Draw(spriteBatch);
        }

        public Light GetLight()
        {
            this.light.Color = Color.White;
            this.light.Intensity = 1f;
            this.light.SetScale = 960f;
            this.light.Enabled = true;
            this.light.Position = new Vector2(664f, (float)this.collisionBounds.Top);
            this.light.ShadowType = Sandbox.Self.shadowtype;
            return this.light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }
            this.light.Position = new Vector2(664f, (float)this.collisionBounds.Top);
        }

        private const int offset = 24;

        private Animation _anim;

        private FMOD.Channel _lavaChannel;

        private Rectangle _internalRect;

        /// <summary>
        /// Set by SpiderBoss from climbHeights. A smaller value is higher on screen, and the lava
        /// climbs while its Y exceeds it.
        /// </summary>
        public float TargetHeight;

        public Object2D dummyObject;

        public List<Object2D> _collidingWith = new List<Object2D>();

        private const int TotalDramaticTime = 120;

        private Hero _hero;

        private bool _damagingHero;

        private int _countToReleaseHero;

        private SpiderBoss _spiderBoss;

        private int _delay = 180;

        private PointLight light = new PointLight();
    }
}

/*
 * Models a coconut that the gorilla boss holds and then drops. Until Release is called, the
 * coconut ignores gravity and solids. Release aims a drift toward the hero and turns on gravity
 * and solid collision. The first tile or solid object it hits marks it killed, shakes the camera,
 * showers leaves, plays a break sound and scatters shrapnel. The mecha variant also sends a row of
 * delayed LaserBoom explosions outward along the arena floor. CoconutShrapnel is a particle whose
 * sideways speed eases to zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class Coconut : DynamicObject
    {
        /// <summary>
        /// _mecha picks the asset folder and decides whether a landing spawns an explosion wave;
        /// _arena bounds that wave.
        /// </summary>
        bool _mecha;
        Rectangle _arena;

        public Coconut(bool mecha, Rectangle arena)
            : base(Loader.LoadTexture(mecha ? "Enemies/bossGorilla_ciborgue/coconut/coconut_big" : "Enemies/bossGorilla/coconut/coconut_big", Loader.ContentGroup.LEVEL))
        {

            this._mecha = mecha;
            this._arena = arena;
            // Both stay off until Release, and OnCollide(Object2D) returns early while
            // collidesWithSolid is false, so a held coconut cannot hurt the hero.
            this.ApplyGravity = false;
            this.collidesWithSolid = false;

            string path = mecha ? "Content/Enemies/bossGorilla_ciborgue/Gorila Coco quebrando.ogg" : "Content/Enemies/bossGorilla/Gorila Coco quebrando.ogg";
            SoundManager.CreateSound("coconut_break", path, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {
            base.CalculateCollisionBounds();
            // Negative inflation shrinks the box by 16 on every side, so the hitbox is 32 pixels
            // narrower and shorter than the base bounds.
            this.collisionBounds.Inflate(-16, -16);
        }

        public void Release(bool flipHorizontal, int attackNum)
        {
            attackNum = RNG.NextInt(0, 3);

            float diff = Sandbox.Self.hero.Position.X - this.Position.X;
            // A fixed 1 pixel drift in the facing direction is used when the hero is within 30
            // pixels, or is farther from x = 500 than the coconut on the same side. At exactly x =
            // 500 only the 30 pixel test applies.
            if (Math.Abs(diff) < 30 || (this.Position.X > 500 && diff >= 30) || (this.Position.X < 500 && diff <= -30))
            {
                this.Velocity = new Vector2(1 * (flipHorizontal ? 1 : -1), 1);
            }
            else
            {
                // For example, a coconut at x = 600 with the hero at 400 gives diff = -200, which
                // matches no case above, so the X speed is -5.
                this.Velocity = new Vector2(diff * 0.025f, 1);
            }
            this.collidesWithSolid = true;
            this.ApplyGravity = true;

        }

        public override void OnCollide(Tile tile)
        {
            // The kill flag makes shrapnel and the wave fire once, even if several tiles are hit.
            if (!this.kill)
            {
                this.kill = true;
                if (_mecha)
                {
                   Coconut.CreateExplosionWave(this.Position.X, _arena);
                }
                AddShrapnel();
            }
            base.OnCollide(tile);
        }

        /// <summary>
        /// Each side starts one 40 pixel step from the impact and stops once within 40 pixels of
        /// the arena edge. For an impact at 300 with a right edge of 500, blasts land at 340, 380,
        /// 420 and 460, with delays 8, 16, 24 and 32.
        /// </summary>
        public static void CreateExplosionWave(float explosionPosX, Rectangle arena)
        {
            int explosionWidth = 40;
            int waveTimeDelay = 8;
            int explosionInterval = explosionWidth;

            int delay = 0;
            float posX = explosionPosX;
            while (posX < arena.Right - explosionWidth)
            {
                delay++;
                posX += explosionInterval;
                CreateExplosion(delay, waveTimeDelay, new Vector2(posX, arena.Bottom - 48));
            }

            delay = 0;
            posX = explosionPosX;
            while (posX > arena.Left + explosionWidth)
            {
                delay++;
                posX -= explosionInterval;
                CreateExplosion(delay , waveTimeDelay, new Vector2(posX, arena.Bottom - 48));
            }
        }

        /// <summary>
        /// LaserBoom gets delay * delayMultiplier as its first argument, so the value grows with
        /// each step out from the impact.
        /// </summary>
        public static void CreateExplosion(int delay, int delayMultiplier, Vector2 pos)
        {
            LaserBoom laserBoom = new LaserBoom(delay * delayMultiplier, pos);
            Sandbox.Self.AddObject(laserBoom);
        }

        void AddShrapnel()
        {
            ShakeScreen(24);
            Core.Controller.VibrateController(10f, 10f);
            SoundManager.PlaySceneSoundFX("coconut_break", false).setVolume(0.7f);

            string path = _mecha ? "Enemies/bossGorilla_ciborgue/" : "Enemies/bossGorilla/";
            var shrapnels = new List<Particle>();

            // Four large pieces alternate between two textures and start at the hitbox centre.
            // Sixteen small ones follow, each at a random point in the hitbox.
            CoconutShrapnel shrapnel1 = new CoconutShrapnel(Loader.LoadTexture(path + "coconut/cc_big_shrapnel1", Loader.ContentGroup.LEVEL), collisionBounds.Center.ToVector2());
            CoconutShrapnel shrapnel2 = new CoconutShrapnel(Loader.LoadTexture(path + "coconut/cc_big_shrapnel2", Loader.ContentGroup.LEVEL), collisionBounds.Center.ToVector2());
            CoconutShrapnel shrapnel3 = new CoconutShrapnel(Loader.LoadTexture(path + "coconut/cc_big_shrapnel1", Loader.ContentGroup.LEVEL), collisionBounds.Center.ToVector2());
            CoconutShrapnel shrapnel4 = new CoconutShrapnel(Loader.LoadTexture(path + "coconut/cc_big_shrapnel2", Loader.ContentGroup.LEVEL), collisionBounds.Center.ToVector2());

            shrapnels.Add(shrapnel1);
            shrapnels.Add(shrapnel2); shrapnels.Add(shrapnel3); shrapnels.Add(shrapnel4);

            for (int i = 0; i < 16; i++)
            {
                Particle p = new Particle(Loader.LoadTexture(path + "coconut/cc_shrapnel" + RNG.NextInt(1, 5), Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds));
                shrapnels.Add(p);
            }

            foreach (var s in shrapnels)
            {
                // Large pieces get a slightly wider spread and rise up to 4. All pieces rise at
                // first, since Y speed is negative or zero, and then fall under a 0.125 pull.
                if (s is CoconutShrapnel)
                {
                    s.velocity = RNG.NextVector2(-3.75f, 3.75f, -4, 0);
                }
                else { s.velocity = RNG.NextVector2(-3.5f, 3.5f, -3.5f, 0); }
                s.acceleration.Y = 0.125f;
                s.alphaDecay = 0.02f;
                s.rotation = RNG.NextFloat(-0.05f, 0.05f);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(s);
            }

        }


        /// <summary>
        /// The particles argument is the number of leaves. They start in a 72 pixel strip that
        /// begins 48 pixels above the camera top, fall at 1.5 to 5, and go onto one of the first
        /// particle layers at random.
        /// </summary>
        static void ShakeScreen(int particles)
        {
            Sandbox.Self.cameraManager.ShakeCamera(20, 2f, false, false);

            Rectangle boundingBox = Sandbox.Self.camera.GetCameraBounds();
            Rectangle fallArea = new Rectangle(boundingBox.Left, boundingBox.Top - 48, boundingBox.Width, 72);

            for (int i = 0; i < particles; i++)
            {
                Particle p = new Particle(Loader.LoadTexture("Particles/leaf" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), RNG.NextVector2(fallArea));
                p.velocity.Y = RNG.NextFloat(1.5f, 5);
                p.velocity.X = RNG.NextFloat(-0.5f, 0.5f);
                p.alphaDecay = 0.0025f;
                p.angle = RNG.NextFloat(0f, MathHelper.TwoPi);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(p);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (!this.collidesWithSolid) return;

            if (otherObject is Hero)
            {
                // A hit that lands deals 2 damage and clears the boss achievement flag.
                bool hurt = ((Hero)otherObject).Hurt(2, collisionBounds, true, false, 1, "", false, false);
                if (hurt)
                {
                    GorillaBoss.willEarnAchievement = false;
                    System.Diagnostics.Trace.WriteLine("Gorilla hited hero");
                }

            }
            // Any solid object breaks the coconut the same way a tile does, once.
            if (otherObject.isSolid && !this.kill)
            {
                this.kill = true;
                AddShrapnel();
            }

            base.OnCollide(otherObject);
        }

        public void UpdatePosition(Vector2 referencePoint)
        {
            // Sets the position half the texture height above referencePoint.
            this.Position = referencePoint + new Vector2(0, -texture.Height / 2);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Green);
            }
        }

    }

    class CoconutShrapnel : Particle
    {
        /// <summary>
        /// A starting alpha of 1.7 takes 85 steps of 0.02 to reach zero.
        /// </summary>
        public CoconutShrapnel(Texture2D tex, Vector2 v) : base(tex, v) { alpha = 1.7f; }

        public override void Update()
        {

            // Horizontal speed is eased toward zero before the base particle update.
            velocity.X = velocity.X.StepTowards(0, 0.05f);

            base.Update();
        }
    }
}

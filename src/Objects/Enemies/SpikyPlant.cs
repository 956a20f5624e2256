/*
 * A plant hazard that grows when the hero is near. An ordinary plant grows once the hero is within
 * 120 units. A lightning-struck plant instead adds a RedBeam when the hero comes within 240 units,
 * and it grows only through RedBeamTouch; when its grow animation ends, it fires a ring of nine
 * spikes. A grown plant stays grown until the hero is more than 1600 units away, then returns to
 * idle. It hurts the hero on contact in every state except idle.
 */
namespace MelneTia.Objects.Enemies
{
    using Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Objects.GameObjects;
    using Objects.Projectiles;
    using Scenes;
    using System;

    internal class SpikyPlant : Enemy, IRedBeamable
    {
        public SpikyPlant(bool lightningStruck, Vector2 position) : base(null, new Animation(Loader.LoadTexture("Enemies/spikyPlant", Loader.ContentGroup.LEVEL)))
        {
            Position = position;
            Position.X += 16f;
            this.lightningStruck = lightningStruck;
            crossbowLock         = false;
            animation.AddAnimationC("idle", 80, 78, 1, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            animation.AddAnimationC("grow", 80, 78, 5, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            animation.AddAnimationC("idle2", 80, 78, 1, 6, Animation.LoopType.FixedLastFrame, 320, 0, 0, 0, null);
            spriteLayer = 2;
            AddState("idle", UpdateIdle);
            AddState("grow", UpdateGrow);
            AddState("idle2", UpdateIdle2);
            ChangeState("idle", true);
            SoundManager.CreateSound("Mamona espinhos", "Content/Sound/Level 5/Mamona espinhos.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mamona", "Content/Sound/Level 5/Mamona.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        private void UpdateIdle()
        {
            // Proximity makes only an ordinary plant grow. A lightning-struck plant waits for
            // RedBeamTouch instead.
            if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 120f && !lightningStruck)
            {
                SoundManager.PlaySceneSoundFX("Mamona", false).setVolume(0.6f);
                ChangeState("grow", true);
            }
            // spawnedLightning is never reset, so a plant adds at most one RedBeam in its
            // lifetime, even after it returns to idle.
            if (lightningStruck && !spawnedLightning && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 240f)
            {
                Sandbox.Self.AddObject(new RedBeam(this, 0.6f)
                {
                    spriteLayer = 2,
                    lowPriority = true
                });
                spawnedLightning = true;
            }
        }

        private void UpdateGrow()
        {
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("idle2", true);
                // Only a lightning-struck plant shoots spikes. An ordinary one just reaches its
                // grown state.
                if (lightningStruck)
                {
                    // The bounds are recomputed right after the state change so that
                    // CreateProjectiles reads the centre of the current box.
                    CalculateCollisionBounds();
                    CreateProjectiles();
                    SoundManager.PlaySceneSoundFX("Mamona espinhos", false).setVolume(0.6f);
                }
            }
        }

        private void CreateProjectiles()
        {
            // Nine spikes are spread 40 degrees apart, covering the full circle. Each starts as a
            // leftward vector of speed 3.5 to 5 that is rotated by 40 times i degrees, so i = 0
            // flies straight left.
            for (int i = 0; i < 9; i++)
            {
                Vector2 vector = new Vector2(RNG.NextFloat(-5f, -3.5f), 0f);
                Vector2 velocity = Vector2.Transform(vector, Matrix.CreateRotationZ(MathHelper.ToRadians((float)(40 * i))));
                SpikeProjectile spikeProjectile = new SpikeProjectile(velocity, 2, Loader.LoadTexture("Enemies/Projectiles/spike3", Loader.ContentGroup.LEVEL), new Point(6, 3), 160);
                spikeProjectile.spriteLayer = spriteLayer;
                spikeProjectile.lowPriority = true;
                spikeProjectile.Position    = collisionBounds.Center.ToVector2() + new Vector2(0f, 0f);
                // Enemy is ignored so the spikes do not hit the plant or other enemies.
                spikeProjectile.ignoredTypes.Add(typeof(Enemy));
                spikeProjectile.initialPos = collisionBounds.Center.ToVector2() + new Vector2(0f, 0f);
                // The sprite rotation is the velocity's angle in degrees, so each spike points
                // along its flight path.
                spikeProjectile.Rotation   = MathHelper.ToDegrees((float)Math.Atan2((double)velocity.Y, (double)velocity.X));
                spikeProjectile.Update(null);
                Sandbox.Self.AddObject(spikeProjectile);
            }
        }

        private void UpdateIdle2()
        {
            // The plant resets to idle once the hero is far away, so an ordinary plant can grow
            // again on the next approach.
            if (Vector2.Distance(Position, Sandbox.Self.hero.Position) > 1600f)
            {
                ChangeState("idle", true);
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A grown plant has a 48 by 36 box around Position. Otherwise the box is a 16 by 8
            // strip 16 to 24 units below Position.
            if (animation.Is("idle2"))
            {
                collisionBounds = new Rectangle(Position.intX() - 24, Position.intY() - 12, 48, 36);
                return;
            }
            collisionBounds = new Rectangle(Position.intX() - 8, Position.intY() + 16, 16, 8);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // An idle plant is harmless. While growing or grown, contact deals 2 damage to the
            // hero.
            if (otherObject is Hero && !animation.Is("idle"))
            {
                (otherObject as Hero).Hurt(2, collisionBounds, true, false, 1f, "", false, false);
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// A grow starts from any state, even if the plant is already grown, and the plant is
        /// tinted for 30 updates.
        /// </summary>
        public void RedBeamTouch()
        {
            SoundManager.PlaySceneSoundFX("Mamona", false).setVolume(0.6f);
            ChangeState("grow", true);
            tintTimer = 30;
        }

        /// <summary>
        /// lightningStruck is set once and decides whether the plant grows on proximity or through
        /// the beam, and whether it fires spikes.
        /// </summary>
        private bool lightningStruck;

        /// <summary>
        /// spawnedLightning marks that the one RedBeam has been added.
        /// </summary>
        private bool spawnedLightning;
    }
}

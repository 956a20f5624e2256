/*
 * A small spinning meteorite that flies by its velocity, breaks on contact with the SuperHero and
 * is removed once it is well past the camera's left side. Initialize must be called before Update,
 * since it finds the SuperHero used by the box test. With onScreenOnly it stays frozen until it
 * first appears on screen, but the collision check still runs on every update.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class Meteorite : DynamicObject {
        float rotVar;
        bool onScreenOnly;
        SuperHero shero;

        public Meteorite(float veloX= 0, float veloY = 0, bool onScreenOnly = false) : base(Loader.LoadTexture("Objects/meteorite", Loader.ContentGroup.LEVEL)) {
            this.onScreenOnly = onScreenOnly;
            Velocity.X = veloX;
            Velocity.Y = veloY;
            // Spin added to Rotation on every update, picked at random between -5 and 5 for each
            // instance.
            rotVar = RNG.NextFloat(-5, 5);
            ApplyGravity = false;
            collidesWithSolid = false;
            ignoresCollision = true;
            SoundManager.CreateSound("Meteorito quebrando", "Content/Sound/Level 8/Ato 1/Meteorito quebrando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }
        
        public override void Initialize() {
            shero = Sandbox.Self.GetObjects<SuperHero>()[0];
            base.Initialize();
        }

        public override void Update(GameTime gameTime) {
            // Runs before the onScreenOnly early return, so a frozen meteorite can still hit.
            VerifyCollisionWithSuperHero();
            if (onScreenOnly) {
                if (onScreen) {
                    onScreenOnly = false;
                }
                else return;
            }
            Rotation += rotVar;
            base.Update(gameTime);
            Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
            // Killed once it is more than 60 pixels left of the camera.
            if (Position.X < cameraBounds.Left - 60) kill = true;
        }

        public void VerifyCollisionWithSuperHero() {
            // A meteorite already marked for removal cannot hit again.
            if (kill) return;
            CalculateCollisionBounds();
            if (shero.collisionBounds.Intersects(collisionBounds)) {
                // Defending gives a shake of 5 and an undefended hit a shake of 2; both break the
                // meteorite and spawn fragments.
                if (shero.isDefending) {
                    Sandbox.Self.cameraManager.ShakeCamera(5, 1f);
                } else {
                    shero.Hurt(2);
                    Sandbox.Self.cameraManager.ShakeCamera(2, 1f);
                }
                kill = true;
                SoundManager.PlaySceneSoundFX("Meteorito quebrando").setVolume(0.8f);
                for (int i = 0; i < 5; i++) {
                    Particle particle = new Particle(Loader.LoadTexture("Objects/meteoF" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), Position);
                    particle.velocity = RNG.NextVector2(-1.25f, 1.25f, -1.25f, 1.25f);
                    particle.alpha = 2;
                    particle.alphaDecay = 0.05f;
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
                }
            }
        }
    }
}

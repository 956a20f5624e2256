/*
 * A torpedo that travels by its velocity, damages a SuperHero that is not defending and is culled
 * once it falls far behind the hero. The constructor registers its sounds and plays the launch
 * sound, so each new instance is heard. Update culls it, and OnCollide marks it killed on any
 * SuperHero contact. OnDestroy leaves a death animation only when the torpedo was still on screen.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects {
    class AlienTorpedo : AnimatedProjectile {
        public AlienTorpedo(Vector2 velocity) : base(Loader.LoadTexture("Enemies/torpedro", Loader.ContentGroup.LEVEL), velocity, 2, new Point(12, 24)) {
            animation.AddAnimationC("default", 38, 35, 3, 4, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("default");
            ignoredTypes.Add(typeof(Enemy));
            ignoredTypes.Add(typeof(Hero));
            // Sounds are created on every construction, before the launch sound is played by name.
            SoundManager.CreateSound("Alien torpedo", "Content/Sound/Level 8/Ato 1/Alien torpedo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Alien torpedo defesa", "Content/Sound/Level 8/Ato 1/Alien torpedo defesa.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.PlaySceneSoundFX("Alien torpedo", false);
        }

        public override void CalculateCollisionBounds() {
            base.CalculateCollisionBounds();
            // Shifts the hitbox 12 pixels left of the bounds the base computes.
            collisionBounds.X -= 12;
        }

        public override void OnCollide(Object2D otherObject) {
            if (otherObject is SuperHero) {
                if (!(otherObject as SuperHero).isDefending) {
                    (otherObject as SuperHero).Hurt(2);
                    Sandbox.Self.cameraManager.ShakeCamera(5, 1);
                }
                else {
                    // A blocked hit plays the defend sound at 0.65 volume and gives a smaller
                    // shake instead of damage.
                    SoundManager.PlaySceneSoundFX("Alien torpedo defesa").setVolume(0.65f);
                    Sandbox.Self.cameraManager.ShakeCamera(2, 1);                  
                }
                kill = true;
            }
            base.OnCollide(otherObject);
        }

        public override void Update(GameTime gameTime) {
            // Culled at 1000 pixels or more left of the hero; with the hero at X 3000 it is killed
            // at X 2000 or less.
            if (Position.X <= Sandbox.Self.hero.Position.X - 1000) {
                kill = true;
            }
            base.Update(gameTime);
        }

        public override void OnDestroy() {
            if (onScreen) {
                Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 0.75f, false));
            }
            base.OnDestroy();
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
        }
    }
}

/*
 * A small animated shot that flies at a fixed velocity, damages heroes it touches and leaves an
 * explosion when it detonates. The constructor loads the sprite, starts a looping animation and
 * registers types to skip. OnCollide applies damage and then hands off to the base projectile
 * logic. Detonate sets a flag that OnCollide reads, so a shot that has already detonated no longer
 * hurts a Hero.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class AlienProjectile : AnimatedProjectile {
        bool _detonated;

        public AlienProjectile(Vector2 velocity) : base(Loader.LoadTexture("Enemies/bossAlien/drones/drone_shot", Loader.ContentGroup.LEVEL), velocity, 2, new Point(10, 10)) {
            animation.AddAnimationC("default", 20, 20, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("default");
            // Markers, the turret and minecart paths go into the collision exception list, while
            // Enemy and Hero go into a separate list that the base class handles.
            ignoreCollisionWith.Add(typeof(CustomMarker));
            ignoreCollisionWith.Add(typeof(AlienTurret));
            ignoreCollisionWith.Add(typeof(MinecartPath));
            ignoredTypes.Add(typeof(Enemy));
            ignoredTypes.Add(typeof(Hero));
        }

        public override void OnCollide(Object2D otherObject) {
            if (otherObject is SuperHero) {
                // A defending SuperHero takes no damage and gets only a lighter shake; in both
                // cases the shot is marked killed.
                if (!(otherObject as SuperHero).isDefending) {
                    (otherObject as SuperHero).Hurt(2);
                    Sandbox.Self.cameraManager.ShakeCamera(5, 1);
                }
                else Sandbox.Self.cameraManager.ShakeCamera(2, 1);
                kill = true;
            }
            else if (otherObject is MinecartHero) (otherObject as MinecartHero).HurtHero(2);
            // Invisible heroes take no damage here, and neither does any hero once this shot has
            // detonated; Hurt also receives this shot's bounds.
            if (otherObject is Hero && (otherObject as Hero).visible && !_detonated) {
                (otherObject as Hero).Hurt(2, collisionBounds);
                Sandbox.Self.cameraManager.ShakeCamera(5, 1);
            }
            base.OnCollide(otherObject);
        }

        public override void Detonate() {
            // The flag is never cleared, so every later OnCollide skips the Hero damage branch.
            _detonated = true;
            base.Detonate();
            Sandbox.Self.AddObject(new ProjExplosion(Position));
        }
    }
}

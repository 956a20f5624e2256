using MelneTia.Core;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// A magic orb: aimed at the hero, or rolling along the ground towards him
    /// </summary>
    internal class WizardProjectile : AnimatedProjectile
    {
        public WizardProjectile(Vector2 position, bool grounded) : base(Loader.LoadTexture("Enemies/Projectiles/wizard_orb", Loader.ContentGroup.LEVEL), Vector2.Zero, 2, new Point(16, 16))
        {
            animation.AddAnimationC("default", 24, 24, 4, 5, Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("default", false);
            ignoredTypes.Add(typeof(Enemy));
            Position = position;
            collidesWithSolid = !grounded;

            Vector2 target = Sandbox.Self.hero.collisionBounds.Center.ToVector2();
            if (grounded)
            {
                velocity = new Vector2(target.X < position.X ? -3f : 3f, 0f);
            }
            else
            {
                velocity = target - position;
                velocity.Normalize();
                velocity *= 3f;
            }
        }

        public override void Detonate()
        {
            Sandbox.Self.AddObject(new OrbDeathAnim()
            {
                Position = Position,
            });
            base.Detonate();
        }
    }
}

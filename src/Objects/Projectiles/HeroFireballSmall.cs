/*
 * Builds the small hero fireball. It passes 1 as the second HeroFireball constructor argument and
 * loads its level texture. It registers a looping "fire" animation and two run-once animations
 * that are given killObject.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Projectiles
{
    internal class HeroFireballSmall : HeroFireball
    {
        public HeroFireballSmall(Vector2 velocity)
            : base(velocity, 1)
        {
            animation = new Animation(Loader.LoadTexture("Particles/hero_fireball_S", Loader.ContentGroup.LEVEL));
            animation.AddAnimationC("fire", 16, 16, 2, 4, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("boom", 16, 16, 4, 4, Core.Animation.LoopType.LoopOnce, 0, 16, 0, 0, killObject);
            animation.AddAnimationC("dissipando", 16, 16, 4, 4, Core.Animation.LoopType.LoopOnce, 0, 16, 0, 0, killObject);
            animation.SetAnimation("fire");
            // The 12x8 size is smaller than the 16x16 animation frames.
            size = new Point(12, 8);
        }
    }
}

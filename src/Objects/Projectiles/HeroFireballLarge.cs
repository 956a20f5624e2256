/*
 * A larger hero fireball with damage 4. It runs the HeroFireball constructor, then swaps in the
 * large sheet and re-registers fire, boom and dissipando. Its 30x30 size overrides the base's
 * 15-px height.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Projectiles
{
	internal class HeroFireballLarge : HeroFireball
	{
		public HeroFireballLarge(Vector2 velocity) : base(velocity, 4)
        {            
            animation = new Animation(Loader.LoadTexture("Particles/hero_fireball_G", Loader.ContentGroup.LEVEL));
            animation.AddAnimationC("fire", 42, 34, 4, 4, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, frameCoordY: 34, onFinishAnimation: killObject);
            animation.AddAnimationC("dissipando", 64, 64, 7, 2, Animation.LoopType.LoopOnce, frameCoordY: 34, onFinishAnimation: killObject);
            animation.SetAnimation("fire", false);
            size = new Point(30, 30);
            
        }
    }
}

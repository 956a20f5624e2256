/*
 * Blue fireballs that pass through the WiFurious boss. Each one clears the inherited ignored types
 * and adds WiFuriousBoss to both ignore lists. The constructors set a fixed damage value, so the
 * damage argument is only forwarded to the base constructor. The small and large variants replace
 * the inherited animation after the base constructor has run, then set their own collision size
 * and damage.
 */
#region

using MelneTia.Core;
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Objects
{
    internal class WifiCounteredFireball : HeroFireball
    {
        public WifiCounteredFireball(Vector2 velocity, int damage, SpriteEffects flip)
            : base(velocity, damage, Loader.LoadTexture("Particles/fireball-blue"))
        {
            ignoredTypes.Clear();
            ignoredTypes.Add(typeof (WiFuriousBoss));
            ignoreCollisionWith.Add(typeof (WiFuriousBoss));
            spriteLayer = 4;
            // Overwrites the damage value passed to the base, so every instance of this class
            // deals 4.
            this.damage = 4;
            animation.flip = flip;
        }

        public override void Detonate()
        {
            base.Detonate();
        }

        public override void OnCollideShield(Hero hero)
        {
            base.OnCollideShield(hero);
        }
    }

    internal class WifiCounteredFireballSmall : WifiCounteredFireball
    {
        public WifiCounteredFireballSmall(Vector2 velocity, int damage, SpriteEffects flip)
            : base(velocity, damage, flip)
        {
            // The base constructor has already built an animation. This one replaces it, so all
            // three states must be defined again and the flip set again.
            animation = new Animation(Loader.LoadTexture("Particles/hero_fireball_S-blue"));
            animation.AddAnimationC("fire", 16, 16, 2, 4, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            // The "boom" and "dissipando" rows start 16 pixels down the sheet, and their
            // killObject callback removes the fireball when the one-shot animation ends.
            animation.AddAnimationC("boom", 16, 16, 4, 4, Animation.LoopType.LoopOnce, 0, 16, 0, 0, killObject);
            animation.AddAnimationC("dissipando", 16, 16, 4, 4, Animation.LoopType.LoopOnce, 0, 16, 0, 0, killObject);
            animation.SetAnimation("fire", false);
            animation.flip = flip;

            // Collision size matching the smaller sprite. Damage then becomes 3, replacing the
            // parent's 4.
            size = new Point(12, 8);
            this.damage = 3;
        }
    }

    internal class WifiCounteredFireballLarge : WifiCounteredFireball
    {
        public WifiCounteredFireballLarge(Vector2 velocity, int damage, SpriteEffects flip)
            : base(velocity, damage, flip)
        {
            animation = new Animation(Loader.LoadTexture("Particles/hero_fireball_G-blue"));
            animation.AddAnimationC("fire", 42, 34, 4, 4, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, 0, 34, 0, 0, killObject);
            animation.AddAnimationC("dissipando", 64, 64, 7, 2, Animation.LoopType.LoopOnce, 0, 34, 0, 0, killObject);
            animation.SetAnimation("fire", false);
            animation.flip = flip;

            // Larger collision box for the 42x34 flight frames. Damage becomes 6.
            size = new Point(30, 30);
            this.damage = 6;
        }
    }
}

/*
 * An enemy fireball whose look comes from its texture; the electric sheet also turns its hits into
 * shock damage. It flies in "fire", flips its sprite to match its velocity, and fades after about
 * 240 updates. It detonates into a one-shot "boom" on reaching the hero or a non-enemy burnable or
 * solid object, and killObject removes it when boom or fade ends. Landed hero hits clear
 * SnakeBoss.willEarnAchievement. A point light follows it 8 px above its position while lighting
 * is enabled.
 */
using System.Diagnostics;
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using static MelneTia.Scenes.Sandbox;

namespace MelneTia.Objects.Projectiles
{
	internal class SnakeFireball : AnimatedProjectile, ILightSource
	{
        int counter = 0;

        private bool isElectric;
        PointLight light = new PointLight();

        public SnakeFireball(Vector2 velocity, int damage, string texture = "Particles/fireball") :
            base(Loader.LoadTexture(texture, Loader.ContentGroup.LEVEL), velocity, damage, new Point(24, 36))
        {
            // Ignoring Enemy and its subclasses lets the fireball fly through enemies.
            ignoredTypes.Add(typeof(Enemy));

            // Electric mode needs an exact match with this path, the one CarnivalSnakeFireball
            // passes for its electric variant.
            isElectric = texture == "Particles/eletricball-sheet";

            if(isElectric)
            {
                animation.AddAnimationC("fire", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop, 3, 0, 0);
                animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, frameCoordY: 70, onFinishAnimation: killObject);
                animation.AddAnimationC("dissipando", 47, 35, 6, 2, Animation.LoopType.LoopOnce, frameCoordY: 36, onFinishAnimation: killObject);
                animation.SetAnimation("fire", false);
            }
            else {
                animation.AddAnimationC("fire", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop, 1, 0, 0);
                animation.AddAnimationC("boom", 64, 64, 7, 2, Animation.LoopType.LoopOnce, frameCoordY: 70, onFinishAnimation: killObject);
                animation.AddAnimationC("dissipando", 47, 35, 6, 2, Animation.LoopType.LoopOnce, frameCoordY: 36, onFinishAnimation: killObject);
                animation.SetAnimation("fire", false);
            }
            animation.Scales = 1f;

            // Registers the sound Detonate plays.
            SoundManager.CreateSound("SnakeFireball", "Content/Sound/Level 1/RedSnake_fireball.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            lowPriority = true;
            spriteLayer = 4;
        }

        public void killObject()
        {
            kill = true;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), size.X, size.Y).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            // Flips horizontally when moving left and vertically when moving down. The origin is
            // recentered on the current frame each update, since fire and boom frames differ in
            // size.
            animation.flip = (velocity.X < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) |
                             (velocity.Y > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None);

            animation.origin = animation.currentAnimation.frameSize/2f;

            // The fade starts on the 242nd update; while fading, velocity shrinks 14% per frame.
            if (counter++ > 240 && animation.currentAnimation.name == "fire")
            {
                animation.SetAnimation("dissipando", false);
            }

            if (animation.currentAnimation.name == "dissipando")
            {
                velocity = Vector2.Lerp(velocity, Vector2.Zero, .14f);
            }

            UpdateLight();
            base.Update(gameTime);
        }

        public override void OnCollideShield(Hero hero)
        {
            // Only a scaled-up fireball (scale above 1) gets through the shield, hurting the hero
            // for 4 and detonating; others use the base shield handling.
            if (animation.scale.X > 1)
            {
                var flag = hero.Hurt(4, collisionBounds);

                if (flag)
                {
                    SnakeBoss.willEarnAchievement = false;
                    Trace.WriteLine("Snake hited hero with fireball");
                }

                Detonate();
            }

            else
            {
                base.OnCollideShield(hero);
            }
        }

        /// <summary>
        /// Skipped while inactive or if Hero is in ignoredTypes. Otherwise deals 4, as "shock" for
        /// the electric variant, and always detonates, even if Hurt returns false.
        /// </summary>
        public override void OnCollideHero(Hero hero)
        {
            if(!active || ignoredTypes.Contains(typeof(Hero)))
                return;

            bool flag;
            if (isElectric)
            {
                flag = hero.Hurt(4, collisionBounds, type: "shock");
            }
            else
            {
                flag = hero.Hurt(4, collisionBounds);
            }

            // Only a landed hit (Hurt returned true) cancels the snake boss achievement.
            if (flag)
            {
                SnakeBoss.willEarnAchievement = false;
                Trace.WriteLine("Snake hited hero with fireball");
            }
            Detonate();
        }

        /// <summary>
        /// Damages nothing here; while flying it only detonates on burnable, enemy or solid objects
        /// not of an ignored type.
        /// </summary>
        public override void OnCollide(Object2D otherObject)
        {
            if (animation.currentAnimation.name != "fire")
                return;

            if (otherObject is IBurnable || otherObject is Enemy || otherObject.isSolid)            
            {
                var type = otherObject.GetType();

                if (ignoredTypes.Contains(type))
                    return;

                foreach (var ignored_type in ignoredTypes)
                {
                    if (type.IsSubclassOf(ignored_type))
                    {
                        return;
                    }
                }
                Detonate();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Drawn with the origin set in Update instead of DrawCentered, and without the debug
            // box.
            animation.Draw(spriteBatch, Position);
        }

        public override void Detonate()
        {
            // The sound plays once, when boom starts: full volume for a scaled-up fireball, 0.3
            // otherwise.
            if (animation.currentAnimation.name != "boom")
            {
                var sound = SoundManager.PlaySceneSoundFX("SnakeFireball");
                sound.setVolume(animation.scale.X > 1 ? 1f : .3f);
            }
            animation.SetAnimation("boom", false);
            velocity = Vector2.Zero;
        }
        
         public Light GetLight()
        {
            light.Color = Color.FromNonPremultiplied(225, 200, 180, 255);
            light.Intensity = 1f;
            light.SetScale = 160f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y - 8);
            light.ShadowType = Self.shadowtype;
            return light;
        }
        
        public void UpdateLight()
        {
            if (!Self.EnableLighting)
                return;

            light.Position = new Vector2(Position.X, Position.Y - 8);
        }
    }
}

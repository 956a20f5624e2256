/*
 * A fixed, solid turret that shoots TotemArrows horizontally at a set interval. It fires to one
 * side ("left" or "right") or both ways ("both"); any other type string leaves no state chosen by
 * the constructor. The active state counts updates while the turret is within 50 units beyond the
 * camera view, and it fires when the count reaches shootInterval. The arrow sound plays only when
 * the turret is actually on screen.
 */
namespace MelneTia.Objects.Enemies
{
    using Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Objects.GameObjects;
    using Objects.Projectiles;
    using Scenes;

    internal class TotemTurret : Enemy
    {
        public TotemTurret(string type, int shootInterval, Vector2 position) : base(null, new Animation(Loader.LoadTexture("Enemies/totem_turret", Loader.ContentGroup.LEVEL)))
        {
            Position = position;
            // With the 16 by 16 offset, the 32 by 32 box built from Position minus 16 starts
            // exactly at the given position, which makes it the top-left corner.
            Position += new Vector2(16f, 16f);
            this.shootInterval = shootInterval;
            arrowTexture       = Loader.LoadTexture("Enemies/punchArrow", Loader.ContentGroup.LEVEL);
            animation.AddAnimationC("both", 32, 32, 1, 1, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.AddAnimationC("once", 32, 32, 1, 1, Animation.LoopType.InfiniteLoop, 0, 32, 0, 0, null);
            AddState("once", UpdateOnce);
            AddState("both", UpdateBoth);
            if (type == "left")
            {
                ChangeState("once", true);
            }
            else if (type == "right")
            {
                ChangeState("once", true);
                // "right" differs from "left" only by the flip, which UpdateOnce reads to choose
                // the direction, spawn offset and arrow sprite.
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            else if (type == "both")
            {
                ChangeState("both", true);
            }
            isSolid           = true;
            ApplyGravity      = false;
            collidesWithSolid = false;
            SoundManager.CreateSound("arrow", "Content/Sound/Level 1/arrow_shoot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ignoreCollisionWith.Add(typeof(TotemTurret));
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX() - 16, Position.intY() - 16, 32, 32);
        }

        private void UpdateOnce()
        {
            Rectangle rectangle = Sandbox.Self.camera.GetCameraBounds();
            // The camera rectangle grows by 50 on each side, and the turret's whole box must fit
            // inside it. Outside that area the counter pauses rather than resetting.
            rectangle.Inflate(50, 50);
            if (rectangle.Contains(collisionBounds))
            {
                counter++;
                // For example, a shootInterval of 120 gives one shot per 120 updates in range, and
                // a value of 1 or less fires every update.
                if (counter >= shootInterval)
                {
                    counter = 0;
                    // A flipped turret fires right at speed 5 from 10 units right of centre. An
                    // unflipped one fires left from 5 units left of centre and 4 units lower,
                    // since the line after adds 4 when unflipped.
                    Projectile projectile = new TotemArrow(new Vector2((float)((animation.flip == SpriteEffects.FlipHorizontally) ? 5 : (-5)), 0f), 2, arrowTexture, new Point(10, 2));
                    // Ignoring TotemTurret lasts for the arrow's whole flight, on top of the
                    // arrow's own 15-update pass-through.
                    projectile.ignoredTypes.Add(typeof(TotemTurret));
                    projectile.Position = (collisionBounds.Center.ToVector2() + new Vector2((float)((animation.flip == SpriteEffects.FlipHorizontally) ? 10 : (-5)), -5f));
                    projectile.Position.Y += ((animation.flip == SpriteEffects.None) ? 4 : 0);
                    // The arrow sprite mirrors the turret so it points the way it flies.
                    projectile.effect = animation.flip;
                    Sandbox.Self.AddObject(projectile);
                    if (onScreen)
                    {
                        SoundManager.PlaySound("arrow", false, ChannelGroupManager.SceneFX).setVolume(0.65f);
                    }
                }
            }
        }

        private void UpdateBoth()
        {
            Rectangle rectangle = Sandbox.Self.camera.GetCameraBounds();
            rectangle.Inflate(50, 50);
            if (rectangle.Contains(collisionBounds))
            {
                counter++;
                if (counter >= shootInterval)
                {
                    counter = 0;
                    // Both arrows spawn 5 above centre, the right one 10 units right and the left
                    // one 5 units left. The shared sound is played quieter than a single shot, at
                    // 0.35 instead of 0.65.
                    Projectile projectile = new TotemArrow(new Vector2(5f, 0f), 2, arrowTexture, new Point(10, 2));
                    projectile.ignoredTypes.Add(typeof(TotemTurret));
                    projectile.Position = (collisionBounds.Center.ToVector2() + new Vector2(10f, -5f));
                    projectile.effect = SpriteEffects.FlipHorizontally;
                    Sandbox.Self.AddObject(projectile);
                    projectile = new TotemArrow(new Vector2(-5f, 0f), 2, arrowTexture, new Point(10, 2));
                    projectile.ignoredTypes.Add(typeof(TotemTurret));
                    projectile.Position = (collisionBounds.Center.ToVector2() + new Vector2(-5f, -5f));
                    Sandbox.Self.AddObject(projectile);
                    if (onScreen)
                    {
                        SoundManager.PlaySound("arrow", false, ChannelGroupManager.SceneFX).setVolume(0.35f);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// counter holds the in-range updates since the last shot, and both firing states share it.
        /// </summary>
        private int counter;

        /// <summary>
        /// shootInterval is the number of in-range updates between shots.
        /// </summary>
        private int shootInterval;

        /// <summary>
        /// arrowTexture is loaded once in the constructor and reused for every arrow this turret
        /// fires.
        /// </summary>
        private Texture2D arrowTexture;
    }
}

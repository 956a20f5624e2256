/*
 * A launch pad that sets the vertical velocity of any DynamicObject touching it to the value given
 * at construction and plays a short spring animation. For the hero it also restores double jump.
 * Unless an attack state is running, it also switches the hero to jump, restores gravity and air
 * dash, and drops any hookshot.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
namespace MelneTia.Objects.GameObjects
{
    class Spring : Object2D
    {
        private float velocity;

        private Animation anim;

        public Spring(float velocity) : base(null)
        {
            anim = new Animation(Loader.LoadTexture("Objects/spring", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("idle", 32, 64, 1, 16, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            // This callback returns the spring to idle when its animation ends, and the sound
            // check in OnCollide relies on that.
            anim.AddAnimationC("spring", 32, 64, 12, 3, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, () => { anim.SetAnimation("idle", false); });
            anim.SetAnimation("idle", false);

            this.velocity = velocity;
            isSolid = false;
            collidesWithSolid = false;
            SoundManager.CreateSound("Spring", "Content/Sound/Level 1/spring.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            anim.Update();
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
            if (otherObject is DynamicObject)
            {
                // Sound plays only when the spring is idle and on screen, so contacts during the
                // animation launch silently.
                if (anim.currentAnimation.name == "idle" && onScreen)
                    SoundManager.PlaySound("Spring", false, ChannelGroupManager.SceneFX).setVolume(0.55f);

                (otherObject as DynamicObject).Velocity.Y = velocity;
                if (otherObject is Hero)
                {
                    Sandbox.Self.hero.canDoubleJump = true;
                    // Attack states keep running, but they still receive the launch velocity and
                    // the double jump.
                    if (!Sandbox.Self.hero.currentState.name.Contains("attack"))
                    {
                        Sandbox.Self.hero.ChangeState("jump", false);
                        Sandbox.Self.hero.ApplyGravity = true;
                        Sandbox.Self.hero.HookshotInstance = null;
                        Sandbox.Self.hero.CanAirDash = true;
                        Sandbox.Self.hero.canDoubleJump = true;
                    }
                }

                anim.SetAnimation("spring", true);
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds()
        {
            // The 32x24 hit area lies 30 pixels below Position.
            collisionBounds = new Rectangle(Position.intX(), Position.intY() + 30, 32, 24);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.Draw(spriteBatch, Position);
        }
    }
}

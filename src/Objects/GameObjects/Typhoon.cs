/*
 * Makes an animated updraft that launches any dynamic object touching it by setting that object's
 * vertical velocity to launchSpeed. It plays a gust sound when the hero touches it on screen,
 * throttled by a cooldown counted down in Update.
 */
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects
{
    class Typhoon : AnimatedObject
    {
        float launchSpeed;
        int soundCooldown = 0;
        public Typhoon(float launchSpeed, Vector2 position) : base(Loader.LoadTexture("Objects/typhoon", Loader.ContentGroup.LEVEL))
        {
            Position = position;
            // The shift of 32 on both axes centres the 32 by 64 hitbox from
            // CalculateCollisionBounds on this point.
            Position += new Vector2(32, 32);
            this.launchSpeed = launchSpeed;
            animation.AddAnimationC("typhooning", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop,0,0,0,0,null);
            animation.SetAnimation("typhooning", false);
            SoundManager.CreateSound("Mini furacao", "Content/Sound/Level 5/Mini furacao.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            if (soundCooldown > 0) { soundCooldown--; }
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject)
            { (otherObject as DynamicObject).Velocity.Y = launchSpeed; }
            if (otherObject is Hero && onScreen && soundCooldown <= 0)
            {
                SoundManager.PlaySceneSoundFX("Mini furacao").setVolume(0.7f);
                // The sound cannot play again for 40 updates.
                soundCooldown = 40;
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX() - 16, Position.intY() - 32, 32, 64);
        }
    }
}

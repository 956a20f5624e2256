/*
 * Implements a hovering snake used in the minecart sequence that a MinecartHero can stomp. It
 * never sets its own movement, so it stays where it is placed. Defeat is a "fake death": the snake
 * turns invisible, goes to "wait" and stops colliding but stays in the scene. SetFakeDeath(false)
 * brings it back with 1 HP. Contact with a MinecartHero bounces the cart and gives it an air jump,
 * while an ordinary Hero takes 2 damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using FMOD;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using static MelneTia.Scenes.Sandbox;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.Enemies
{
    class MinecartFlyingSnake : Enemy
    {
        float _sinCount = 0;
        /// <summary>
        /// While true, the snake is hidden and ignores all collisions.
        /// </summary>
        bool _fakeDeath = false;
        /// <summary>
        /// Limits the damage sound to once per life; it is cleared only by SetFakeDeath(false).
        /// </summary>
        bool _playedSound;

        public MinecartFlyingSnake(Vector2 position) :
            base(null, new Animation(Loader.LoadTexture("Enemies/aeroAztecSnake", Loader.ContentGroup.LEVEL)))
        {
            Position = position + new Vector2(16, 16);
            // The hurt animation takes the lower half of the sheet, one frame as tall as half the
            // sheet.
            var textureHeight = animation.spriteSheet.Height / 2;
            

            animation.AddAnimationC("fly", 64, 60, 24, 5, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("wait", 64, 64, 1, 45, Animation.LoopType.FixedLastFrame, 0, 120, 0, 0, () =>
            {
                ChangeState("fly", true);

            });
            animation.AddAnimationC("hurt", 64, textureHeight, 1, 24, Animation.LoopType.FixedLastFrame, 0, textureHeight, 0, 0);
            animation.AddAnimationC("ground", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 120, 0, 0);
            

            AddState("fly", UpdateFly);
            AddState("hurt", UpdateHurt);
            AddState("ground", UpdateGround);
            AddState("wait", () => { });

            ApplyGravity = false;
            collidesWithSolid = false;

            ChangeState("fly", true);
            HP = 1;

            SoundManager.CreateSound("Cobra Dano", "Content/Sound/Level 1/Cobra Dano.ogg", MODE.LOOP_OFF | MODE._2D);

            SoundManager.CreateSound("Transform snake", "Content/Sound/Level 5/Transform snake.ogg", MODE.LOOP_OFF | MODE._2D);

            ignoreCollisionWith.Add(typeof(MinecartFlyingSnake));
        }

        /// <summary>
        /// Only advances the phase; nothing here moves the snake.
        /// </summary>
        void UpdateFly()
        {
            _sinCount += 0.1f;

            collidesWithSolid = false;
        }

        void UpdateHurt()
        {
            Velocity = Vector2.Zero;
            if (animation.currentAnimation.isFinished)
            {
                if (HP > 0)
                {
                    ChangeState("fly", true);
                }
                else
                {
                    // The guard spawns the DeathAnimation once instead of on every update of the
                    // finished hurt animation.
                    if (!_fakeDeath)
                    {
                        Self.AddObject(new DeathAnimation(Position));
                        SetFakeDeath(true);
                    }
                }
            }
        }

        /// <summary>
        /// Passing true hides the snake at 0 HP in "wait"; false restores it visible at 1 HP in
        /// "fly". Both paths set the sound flag to match.
        /// </summary>
        public void SetFakeDeath(bool death)
        {
            _playedSound = death;
            _fakeDeath = death;
            if (_fakeDeath)
            {
                HP = 0;
                animation.visible = false;
                ChangeState("wait", true);
            }
            else
            {
                HP = 1;
                animation.visible = true;
                ChangeState("fly", true);
            }
        }

        void UpdateGround()
        {

        }

        public override void PostUpdate()
        {

            base.PostUpdate();
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Hits are ignored while invulnerable; otherwise every hit enters "hurt" with the
            // caller's invulTime.
            if (this.invulTime > 0)
            {
                return false;
            }

            if (HP > 0 && !_playedSound)
            {
                _playedSound = true;
                SoundManager.PlaySceneSoundFX("Cobra Dano", false).setVolume(0.6f);
            }

            this.invulTime = invulTime;
            tintTimer = 15;
            HP -= damage;
            ChangeState("hurt", true);
            return true;
        }

        public override void CalculateCollisionBounds()
        {
            if (currentState.name == "ground")
            {
                collisionBounds = new Rectangle(Position.intX() - 32, Position.intY() - 32, 64, 64);
            }
            else
            {
                collisionBounds = new Rectangle(Position.intX() - 20, Position.intY() - 10, 40, 26);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A fake-dead snake does not touch anything, so it cannot be stomped or hurt the
            // player again.
            if (_fakeDeath)
            {
                return;
            }
            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, this.collisionBounds, true);
            }
            else if (otherObject is MinecartHero)
            {
                // The stomp bounces the cart and grants an air jump. The 9001 damage beats the 1
                // HP, so the hit is lethal unless invulnerable.
                var otherHero = (MinecartHero)otherObject;
                otherHero.Jump();
                otherHero.EnableAirJump();
                Hurt(9001);
            }

            base.OnCollide(otherObject);
        }
    }
}

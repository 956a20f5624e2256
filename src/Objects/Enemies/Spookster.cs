/*
 * A standing enemy that throws BoneProjectiles in an arc while it is on screen, turning to face
 * the hero. Idle counts updates on screen and starts a throw once the count passes 64. The throw
 * creates the bone at a fixed moment in its animation, then returns to idle. Non-fatal hits only
 * cost HP and tint the enemy. The fatal hit switches to a hurt state whose finished animation
 * removes it and leaves a DeathAnimation. The constructor also registers the shield sound that
 * BoneProjectile plays.
 */
namespace MelneTia.Objects.Enemies
{
    using Core;
    using Microsoft.Xna.Framework;
    using Objects.GameObjects;
    using Scenes;

    internal class Spookster : Enemy
    {
        public Spookster(bool facingRight, Vector2 position) : base(null, new Animation(Loader.LoadTexture("Enemies/spookster", Loader.ContentGroup.LEVEL)))
        {
            position += new Vector2(24f, 0f);
            Position = position;
            animation.AddAnimationC("idle", 58, 50, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.AddAnimationC("throw", 98, 72, 12, 6, Animation.LoopType.FixedLastFrame, 0, 50, 0, -11, null);
            animation.AddAnimationC("hurt", 76, 64, 1, 24, Animation.LoopType.FixedLastFrame, 0, 122, 0, 0, null);
            AddState("idle", UpdateIdle);
            AddState("throw", UpdateThrow);
            AddState("hurt", UpdateHurt);
            ChangeState("idle", true);
            // flippedHorizontally means facing left, so a new Spookster that faces right starts
            // unflipped.
            animation.flippedHorizontally = !facingRight;
            HP = 4;
            SoundManager.CreateSound("Esqueleto Ataque", "Content/Sound/DLC_MORTOS/Esqueleto Ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Esqueleto Dano", "Content/Sound/DLC_MORTOS/Esqueleto Dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Esqueleto Osso no Escudo", "Content/Sound/DLC_MORTOS/Esqueleto Osso no Escudo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        private void UpdateIdle()
        {
            if (onScreen)
            {
                throwCounter++;
                // The first throw comes after 65 updates on screen. Resetting to -32 spaces the
                // later throws 97 idle updates apart. Going off screen clears only a positive
                // count, so a negative count keeps its delay.
                if (throwCounter > 64)
                {
                    SoundManager.PlaySceneSoundFX("Esqueleto Ataque", false);
                    ChangeState("throw", true);
                    throwCounter = -32;
                }
            }
            else if (throwCounter > 0)
            {
                throwCounter = 0;
            }
            // The enemy turns only when the hero is more than 100 units away horizontally. This
            // dead zone stops it flipping back and forth while the hero is close or overhead.
            float num = -Position.X + Sandbox.Self.hero.Position.X;
            if (num > 100f)
            {
                animation.flippedHorizontally = false;
            }
            if (num < -100f)
            {
                animation.flippedHorizontally = true;
            }
        }

        private void UpdateThrow()
        {
            // The bone is created on the update where the animation's time counter equals exactly
            // 13.
            if (animation.timeCounter == 13f)
            {
                CreateBone();
            }
            if (animation.currentAnimation.isFinished)
            {
                ChangeState("idle", true);
            }
        }

        private void UpdateHurt()
        {
            // The !kill check makes sure only one DeathAnimation is added, even if this runs again
            // before removal.
            if (!kill && animation.currentAnimation.isFinished)
            {
                kill = true;
                Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1f, false));
            }
        }

        private void CreateBone()
        {
            Vector2 velocity = Vector2.Zero;
            Vector2 position = collisionBounds.Center.ToVector2();
            // The bone spawns 24 units ahead in the facing direction and 16 above the centre. It
            // flies up at 3.5 to 5 and forward at 3 to 6, mirrored when the enemy faces left.
            position.X += (float)(animation.flippedHorizontally ? (-24) : 24);
            position.Y -= 16f;
            velocity.X = RNG.NextFloat(3f, 6f);
            velocity.Y = RNG.NextFloat(-3.5f, -5f);
            if (animation.flippedHorizontally)
            {
                velocity.X *= -1f;
            }
            BoneProjectile boneProjectile = new BoneProjectile(velocity);
            boneProjectile.Position = position;
            Sandbox.Self.AddObject(boneProjectile);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Hits are refused while invulnerable or once HP is gone. invulTime defaults to 0, so
            // without a caller value each hit adds no invulnerability.
            if (this.invulTime > 0 || HP <= 0)
            {
                return false;
            }
            this.invulTime = invulTime;
            tintTimer = 10;
            HP -= damage;
            // Only the fatal hit changes state and plays the damage sound.
            if (HP <= 0)
            {
                ChangeState("hurt", true);
                SoundManager.PlaySceneSoundFX("Esqueleto Dano", false);
            }
            return true;
        }

        public override void CalculateCollisionBounds()
        {
            // The enemy uses a 32 by 48 box anchored at Position through CenterOnTopLeft.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 48).CenterOnTopLeft();
        }

        private int throwCounter;
    }
}

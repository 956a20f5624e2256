/*
 * A scorpion that walks back and forth once the hero is within 640 px and stings on contact for 1
 * damage. Walking turns around at walls and, unless it is allowed to fall, at ledges. Any accepted
 * hit, even one with zero damage, puts it in the "ded" state, which knocks it back and either
 * fades it out at zero HP or sends it walking again once it lands.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using Microsoft.Xna.Framework.Audio;
using FMOD;

namespace MelneTia.Objects.Enemies
{
    class Scorpion : Enemy
    {
        /// <summary>
        /// Walking direction; false, the default, means it walks right first.
        /// </summary>
        bool left;
        /// <summary>
        /// When true the ledge check is skipped and the scorpion walks off edges.
        /// </summary>
        bool falls;

        public Scorpion(bool falls, bool hurtStart = false, bool onlyDropHearts = false) : base(null, new Animation(Loader.LoadTexture("Enemies/scorpion", Loader.ContentGroup.LEVEL)))
        {
            animation.AddAnimationC("idle", 36, 36, 1, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);
            animation.AddAnimationC("walk", 36, 36, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("ded", 36, 36, 1, 32, Animation.LoopType.FixedLastFrame, 0, 36, 0, 0);
            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("ded", UpdateDed);
            HP = 2;
            Offset = new Rectangle(2, 5, -2, -5);
            ChangeState("idle", true);
            // Must follow ChangeState("idle"), since Hurt reads the current state. With damage 0
            // the HP stays at 2, so this only causes the knocked-back hop.
            if(hurtStart)
                Hurt(0,0);
            this.falls = falls;
            spriteLayer = 2;
            lowPriority = true;
            if (onlyDropHearts)
                DropOnlyHearts();
            SoundManager.CreateSound("Escorpiao morrendo", @"Content/Sound/Level 4/Escorpiao morrendo.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        private void UpdateIdle()
        {
            if (Vector2.Distance(Scenes.Sandbox.Self.hero.Position, Position) < 640)
            {
                ChangeState("walk", true);
            }
        }

        private void UpdateWalk()
        {
            if (left)
            {
                Velocity.X = -1f;
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X = 1f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            if (left)
            {
                // Looks up to 16 px below the leading bottom corner for ground; finding none turns
                // the scorpion around before it steps off.
                if (!falls && !Scenes.Sandbox.Self.LineCastSlope(new Vector2(this.collisionBounds.Left, this.collisionBounds.Bottom), new Vector2(this.collisionBounds.Left, this.collisionBounds.Bottom + 16), 8))
                {
                    left = false;
                }
                bool solid;
                // Probes 2 px ahead just above the bottom edge; a hit that is not solid reverses
                // the direction.
                if (Scenes.Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 2, this.collisionBounds.Bottom - 2), out solid))
                {
                    if (!solid)
                    {
                        left = false;
                        return;
                    }
                }
            }
            else
            {
                if (!falls && !Scenes.Sandbox.Self.LineCastSlope(new Vector2(this.collisionBounds.Right, this.collisionBounds.Bottom), new Vector2(this.collisionBounds.Right, this.collisionBounds.Bottom + 16), 8))
                {
                    left = true;
                }
                bool solid;
                if (Scenes.Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 2, this.collisionBounds.Bottom - 2), out solid))
                {
                    if (!solid)
                    {
                        left = true;
                    }

                }
            }
        }

        private void UpdateDed()
        {            

            // Velocity shrinks by 5% per tick in this state, so knockback drifts to a stop.
            Velocity.X *= .95f;
            Velocity.Y *= .95f;
            if (HP <= 0)
            {
                // Fades by 0.05 per tick, so a dead scorpion disappears after about 20 ticks.
                animation.alpha -= .05f;
                if (animation.alpha <= 0f)
                {
                    kill = true;
                }
            }
            else
            {                
                // A surviving scorpion resumes walking when it lands, not when the animation ends.
                if (OnGround)
                {
                    ChangeState("walk", true);
                }
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((int)Position.X - 16, (int)Position.Y - 6, 32, 24);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            Rectangle dude;
            dude = Scenes.Sandbox.Self.hero.collisionBounds;
            if (invulTime == 0)
            {
                // With no window given, invulnerability lasts as long as the "ded" animation.
                invulTime = animation.animationList["ded"].animationDuration;
            }
            
            if (this.invulTime == 0 && currentState.name != "ded")
            {
                this.invulTime = invulTime;
                HP -= damage;
                tintTimer = 10;
                
                // Every accepted hit enters this branch, because the outer check has already
                // excluded the "ded" state.
                if (currentState.name != "ded")
                {                    
                    SoundManager.PlaySceneSoundFX("Escorpiao morrendo", false).setVolume(0.7f);
                    ChangeState("ded", true);
                    if (HP <= 0)
                    {
                        // The death effect spawns here, at the moment of the killing hit.
                        Scenes.Sandbox.Self.AddObject(new DeathAnimation(Position,.5f));
                    }
                    if (dude.Center.X > this.collisionBounds.Center.X)
                    {
                        this.Velocity.X = -1;
                        this.Velocity.Y = -3;
                    }
                    else
                    {
                        this.Velocity.X = 1;
                        this.Velocity.Y = -3;
                    }
                }
                // A 120-tick flinch window is set on every accepted hit, but the "ded" check above
                // is what blocks repeat hits during the knockback.
                this.flinchInvulTime = 120;
                return true;
            }
            else
            {
                return false;
            }

        }

        public override void OnCollide(Object2D otherObject)
        {
            // The sting deals 1 damage using the scorpion's bounds and stops while it is in the
            // "ded" state.
            if (otherObject is Hero && currentState.name != "ded")
            {
                (otherObject as Hero).Hurt(1, collisionBounds, true, false, 1);
            }
            base.OnCollide(otherObject);
        }
    }
}

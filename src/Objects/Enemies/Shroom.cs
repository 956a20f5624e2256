/*
 * A mushroom that starts walking once the hero is within 640 px. It patrols at half a pixel per
 * tick and turns around at ledges and at walls. Hurt removes HP and knocks it back into the hurt
 * state, and UpdateHurt either returns it to walking or fades it out once HP is gone. A random
 * glitched variant uses another sprite sheet and can neither be hurt nor hurt the hero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using Microsoft.Xna.Framework.Audio;
using MelneTia.Scenes;
using FMOD;

namespace MelneTia.Objects.Enemies
{
    class Shroom : Enemy
    {
        bool _goingLeft;
        /// <summary>
        /// Ensures the death effect spawns only once while the body fades over several ticks.
        /// </summary>
        bool _dead;
        /// <summary>
        /// Set only in the constructor; it makes Hurt reject every hit and stops contact damage.
        /// </summary>
        bool _glitched;

        public Shroom(float GlitchChance = 0) : base(null, new Animation(Loader.LoadTexture("Enemies/shroom", Loader.ContentGroup.LEVEL)))
        {
            HP = 4;
            
            // The sprite sheet is swapped before the animations are added, so the glitched variant
            // uses the same frame layout on the other sheet.
            if(RNG.NextBool(GlitchChance))
            {
                animation.spriteSheet = Loader.LoadTexture("Enemies/Glitch_shroom", Loader.ContentGroup.LEVEL);
                _glitched = true;
                spriteLayer = 3;
            }
            animation.AddAnimationC("idle", 56, 50, 1, 22, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0);
            animation.AddAnimationC("walk", 56, 50, 5, 10, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("hurt", 56, 50, 4, 6, Animation.LoopType.FixedLastFrame, 0, 50, 0, 0);
            AddState("idle", UpdateIdle);
            AddState("walk", UpdateWalk);
            AddState("hurt", UpdateHurt);
            ChangeState("idle", true);
            averageGoldDrop = 5;
            SoundManager.CreateSound("Cogumelo dano", @"Content/Sound/Level 2/Cogumelo dano.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle((int)(Position.X) - 15, (int)Position.Y - 5, 30, 30);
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
            if (_goingLeft)
            {
                Velocity.X = -.5f;
                animation.flip = SpriteEffects.None;
            }
            else
            {
                Velocity.X = .5f;
                animation.flip = SpriteEffects.FlipHorizontally;
            }
            bool solid;
            if (_goingLeft)
            {
                // Looks up to 24 px below the leading bottom corner; if no ground is found there,
                // the shroom turns back.
                if (!Scenes.Sandbox.Self.LineCast(new Vector2(this.collisionBounds.Left, this.collisionBounds.Bottom), new Vector2(this.collisionBounds.Left, this.collisionBounds.Bottom + 24), 4))
                {
                    _goingLeft = false;
                }
                // Probes 4 px ahead at mid height; a hit that is not solid reverses the direction.
                if (Scenes.Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 4, collisionBounds.Center.Y), out solid))
                {
                    if (!solid)
                    {
                        _goingLeft = false;
                        return;
                    }
                }
            }
            else
            {
                if (!Scenes.Sandbox.Self.LineCast(new Vector2(this.collisionBounds.Right, this.collisionBounds.Bottom), new Vector2(this.collisionBounds.Right, this.collisionBounds.Bottom + 24), 4))
                {
                    _goingLeft = true;
                }
                if (Scenes.Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 4, collisionBounds.Center.Y), out solid))
                {
                    if (!solid)
                    {
                        _goingLeft = true;
                    }
                }
            }
        }

        private void UpdateHurt()
        {
            // On landing, horizontal knockback stops, so a hurt shroom does not slide.
            if (OnGround)
            {
                Velocity.X = 0;
            }
            if (HP <= 0)
            {
                if (animation.currentAnimation.isFinished || OnGround)
                {
                    // The death effect spawns once, and alpha then drops 0.1 per tick, so the body
                    // disappears after about 10 ticks.
                    if (!_dead)
                    {
                        Scenes.Sandbox.Self.AddObject(new DeathAnimation(Position, 1f));
                        _dead = true;                        
                    }
                    alpha -= .1f;
                    if (alpha <= 0f)
                    {
                        kill = true;
                    }
                }
            }
            else
            {
                // A surviving shroom walks again only once it is on the ground and its
                // invulnerability window has run out.
                if (OnGround && invulTime <= 0)
                {
                    ChangeState("walk", true);
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // A hurt shroom neither damages the hero nor reaches the base collision handling.
            if (currentState.name == "hurt")
            {
                return;
            }
            if (otherObject is Hero && !_glitched)
            {
                DamageHero(2, otherObject as Hero);
            }
            base.OnCollide(otherObject);
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Checked first, so a glitched shroom never loses HP or plays the hurt sound.
            if (_glitched)
            {
                return false;
            }
            Rectangle dude;
            dude = Scenes.Sandbox.Self.hero.collisionBounds;
            // With no window given, invulnerability lasts as long as the hurt animation.
            if (invulTime == 0)
            {
                invulTime = animation.animationList["hurt"].animationDuration;
            }

            if (this.invulTime == 0 && currentState.name != "dying")
            {
                this.invulTime = invulTime;
                HP -= damage;
                SoundManager.PlaySceneSoundFX("Cogumelo dano", false).setVolume(0.6f);
                tintTimer = 10;
                // Example: at 4 HP a 1-damage hit leaves 3 and, unless already hurt, enters the
                // hurt state; while flinch time remains, the knockback is skipped.
                if (HP > 0 && currentState.name != "hurt")
                {
                    ChangeState("hurt", true);
                    if (flinchInvulTime > 0)
                    {
                        return true;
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
                else if (HP <= 0 && currentState.name != "hurt")
                {
                    // A killing blow always knocks the shroom back and enters the hurt state,
                    // where UpdateHurt handles the fade-out.
                    ChangeState("hurt", true);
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
                
                // Every accepted hit restarts a 120-tick window in which later non-lethal hits
                // skip the knockback.
                this.flinchInvulTime = 120;
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}

/*
 * A small enemy that is spawned with a launch velocity and runs a per-frame state machine of jump,
 * falling, walk, hurt and dying. It starts in jump and hands off to falling at the apex. Falling
 * sinks slowly with a sideways sway, and landing switches to walk. Walk patrols, turning at walls
 * and hopping off ledges back into jump. Hurt and Bounce push it into the hurt, dying or jump
 * states from outside. Touching the hero can clear the static FungozilaBoss.CanRecieveAchievement
 * flag that the boss checks at its death.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Math = System.Math;

namespace MelneTia.Objects
{
   internal class Coguminion : Enemy
   {
      /// <summary>
      /// Facing and moving direction; the sprite is drawn unflipped when true and mirrored
      /// otherwise.
      /// </summary>
      private bool _left;
      private int _hurtTimer;
      /// <summary>
      /// Phase of the falling sway, advanced 0.1 per falling frame; a ledge hop resets it to Pi or
      /// PiOver4 depending on the direction walked.
      /// </summary>
      private float _fallingOscilation;
      /// <summary>
      /// Accumulated sideways sway, added to the draw position and mirrored into Offset.X while
      /// falling.
      /// </summary>
      private Vector2 _drawOffset;
      /// <summary>
      /// Frames left in which wall checks are skipped after a turn, so the enemy cannot flip back
      /// on the very next frame.
      /// </summary>
      private int _flickeringFixTimer;
      private int _deathTimer;
      /// <summary>
      /// True until the first falling frame, which moves the object to layer 2 exactly once.
      /// </summary>
      bool _onBackground;
      public Coguminion(Vector2 velovity) : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/fungozilla/coguminion", Loader.ContentGroup.LEVEL), null)
      {
         animation = new Animation(texture);
         int spriterW = texture.Width / 6;
         int spriterH = texture.Height / 3;
         // The sheet is cut into a 6 by 3 grid: falling uses the top row, walk the middle row,
         // hurt and dying one frame of the bottom row, and jump the sixth frame of the middle row.
         animation.AddAnimationC("walk", spriterW, spriterH, 6, 8, Animation.LoopType.InfiniteLoop, 0, spriterH, 0, 0);
         animation.AddAnimationC("falling", spriterW, spriterH, 6, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
         animation.AddAnimationC("hurt", spriterW, spriterH, 1, 20, Animation.LoopType.FixedLastFrame, 0, spriterH*2, 0, 0);
         animation.AddAnimationC("dying", spriterW, spriterH, 1, 64, Animation.LoopType.FixedLastFrame, 0, spriterH*2, 0, 0);
         animation.AddAnimationC("jump", spriterW, spriterH, 1, 64, Animation.LoopType.FixedLastFrame, spriterW * 5, spriterH, 0, 0);

         AddState("walk", UpdateWalk);
         AddState("falling", UpdateFalling);
         AddState("hurt", UpdateHurt);
         AddState("jump", UpdateJump);
         AddState("dying", UpdateDying);

         // Starting in jump lets the constructor's velocity carry it upward; UpdateJump switches
         // to falling once Velocity.Y is no longer negative.
         ChangeState("jump");

         Velocity = velovity;
         _left = velovity.X < 0;
         HP = 4;
         spriteLayer = 1;
         Offset.Width = -1 * 24;
         Offset.X = 12;
         Offset.Y = 5;
         Offset.Height = -5;
         _onBackground = true;
         animation.flip = _left ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
      }

      private void UpdateWalk()
      {
         Velocity.X = _left ? -1.3f : 1.3f;
         animation.flip = _left ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
         gravityMultiplier = 1.0f;
         MaximumVerticalVelocity = 12f;
         Velocity.Y = -0.25f;
         if (_left && !Sandbox.Self.LineCast(new Vector2(collisionBounds.Left, collisionBounds.Bottom),
                           new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24), 4))
         {
            Velocity.Y = -5f;
            _fallingOscilation = MathHelper.Pi;
            ChangeState("jump");
         }
         else if (!_left && !Sandbox.Self.LineCast(new Vector2(collisionBounds.Right, collisionBounds.Bottom),
                           new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24), 4))
         {
            Velocity.Y = -5f;
            _fallingOscilation = MathHelper.PiOver4;
            ChangeState("jump");
         }

         // The ledge checks above still run during this cool-down; only the wall turn is delayed.
         if (_flickeringFixTimer > 0)
         {
            _flickeringFixTimer--;
            return;
         }
         bool outWater;
         if (_left)
         {
            // Probes a point 6 pixels past the leading edge at mid-height and turns when PointCast
            // hits and reports outWater as false.
            if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 6, collisionBounds.Center.Y), out outWater) &&
                !outWater)
            {
               _left = false;
               _flickeringFixTimer = 4;
            }
         }
         else
         {
            if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 6, collisionBounds.Center.Y), out outWater) &&
                !outWater)
            {
               _left = true;
               _flickeringFixTimer = 4;
            }
         }
      }

      /// <summary>
      /// Low gravity with a 1.5 cap gives a slow drop. Summing sin(phase) in steps of 0.1 makes the
      /// sway about 10·(cos start − cos now), so the offset drifts within roughly a 20-pixel span
      /// over a cycle of about 63 frames.
      /// </summary>
      private void UpdateFalling()
      {
         if (_onBackground)
         {
            _onBackground = false;
            Sandbox.Self.MoveObjectToLayer(this, 2);
         }
         gravityMultiplier = 0.4f;
         MaximumVerticalVelocity = 1.5f;
         _fallingOscilation += 0.1f;
         _drawOffset.X += (float)(Math.Sin(_fallingOscilation) * 1);

         Offset.X = 12 + (int) _drawOffset.X;

         // An upward push stronger than 1, such as Hurt's -3 knockback, sends it back into jump.
         if (Velocity.Y < -1f)
         {
            ChangeState("jump");
         }
         if (OnGround) ChangeState("walk");
      }

      private void UpdateHurt()
      {
         // Waits out the 20 frames set by Hurt, then picks walk on ground, jump while rising, or
         // falling otherwise.
         if (--_hurtTimer > 0) return;
         if (OnGround)
         {
            ChangeState("walk");
         }
         else
         {
            if (Velocity.Y < 0)
               ChangeState("jump");
            else
               ChangeState("falling");
         }
      }

      public void Bounce()
      {
         // Called by the boss when it launches this enemy; the caller sets the upward velocity,
         // and a dying enemy keeps its state.
         if (currentState.name != "dying") ChangeState("jump");

      }
      private void UpdateJump()
      {
         gravityMultiplier = 1.0f;
         MaximumVerticalVelocity = 12f;

         if (Velocity.Y >= 0)
         {
            ChangeState("falling");
         }
      }

      private void UpdateDying()
      {
         gravityMultiplier = 1.0f;
         MaximumVerticalVelocity = 12f;
         // Post-decrement with _deathTimer at 20 returns on 20 calls and kills on the 21st, then
         // spawns the death effect and shakes the camera.
         if (_deathTimer-- > 0) return;
         kill = true;

         Sandbox.Self.AddObject(new DeathAnimation(Position, 1, false));
         Sandbox.Self.cameraManager.ShakeCamera(4, 2, false, false);
      }
      public override void Draw(SpriteBatch spriteBatch) {
         if (tintTimer > 0)
         {
            // The tint fades with tintTimer: 10 set by Hurt gives full damageTint, and 5 gives
            // half.
            ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * ((float) tintTimer / 10f)).ToVector4());
            this.animation.DrawCentered(spriteBatch, Position + _drawOffset, ShaderManager.tintEffect);
         }
         else
         {
            this.animation.DrawCentered(spriteBatch, Position + _drawOffset);
         }
         if (HeroGame.DrawDebug) 
            spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
      }

      public override void OnCollide(Object2D otherObject)
      {
         if (currentState.name == "dying") return;
         if (otherObject is Hero)
         {
            bool heroIsIntact = DamageHero(2, otherObject as Hero);
            // A true result from DamageHero clears the boss's no-damage flag.
            if (heroIsIntact) FungozilaBoss.CanRecieveAchievement = false;
         }
         base.OnCollide(otherObject);
      }

      public override bool Hurt(int damage, int invulTime = 0)
      {
         Rectangle hitbox = Sandbox.Self.hero.collisionBounds;
         // Hits are refused while invulnerable or dying; a zero invulTime is replaced by 20
         // frames.
         if (this.invulTime > 0 || currentState.name == "dying") return false;
         if(invulTime == 0)
            invulTime = 20;
         this.invulTime = invulTime;
         // With HP 4, four 1-damage hits kill it.
         HP -= damage;
         tintTimer = 10;
         if (HP > 0)
         {
            _hurtTimer = 20;
            ChangeState("hurt");
         }
         else
         {
            _deathTimer = 20;
            ChangeState("dying");
            // Zeroing flinchInvulTime ensures the killing hit always applies knockback.
            flinchInvulTime = 0;
         }
         if (flinchInvulTime <= 0)
         {
            // Knocked away from the hero's centre: a hero to the right pushes it left at -1, with
            // a -3 hop. Later hits skip this while flinchInvulTime stays above zero.
            Velocity.X = hitbox.Center.X > collisionBounds.Center.X ? -1 : 1;
            Velocity.Y = -3;
            flinchInvulTime = 120;
         }
         return true;
      }
   }
}

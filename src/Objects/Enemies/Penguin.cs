/*
 * A sliding enemy that moves sideways at a fixed speed, switching to the airborne "slide2" look
 * when off the ground. When the probe in front hits a solid tile it "smacks", freezes, and fades
 * out. A looping slide sound starts at volume 0 and is stopped on a smack or death. Any positive
 * damage kills it. Touching the hero while sliding on the ground hurts the hero and makes a later
 * death silent.
 */
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace MelneTia.Objects.Enemies
{
	internal class Penguin : Enemy
	{
		private bool left;

		private float speed;

		public bool soundlessDeath;

		private FMOD.Channel channelDezlizando;

		public Penguin(bool left, float speed) : base(null, new Animation(Loader.LoadTexture("Enemies/penguin", Loader.ContentGroup.LEVEL)))
		{
			this.animation.AddAnimationC("slide", 78, 34, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			// "slide2" is the single airborne frame, taken from x offset 312.
			this.animation.AddAnimationC("slide2", 78, 34, 1, 6, Animation.LoopType.InfiniteLoop, 312, 0, 0, 0, null);
			this.animation.AddAnimationC("smack", 78, 34, 2, 6, Animation.LoopType.FixedLastFrame, 0, 34, 0, 0, null);
			this.animation.AddAnimationC("ded", 78, 34, 1, 6, Animation.LoopType.FixedLastFrame, 156, 34, 0, 0, null);
			this.left = left;
			this.speed = speed;
			base.AddState("slide", new Action(this.UpdateSlide));
			base.AddState("slide2", new Action(this.UpdateSlide));
			base.AddState("smack", new Action(this.UpdateSmack));
			base.AddState("ded", new Action(this.UpdateDed));
			base.ChangeState("slide", true);
			this.animation.flip = (left ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			this.HP = 1;
			this.NoDrop = true;
			SoundManager.CreateSound("Pinguim parede", "Content/Sound/Level 6/Pinguim parede.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Pinguim deslizando", "Content/Sound/Level 6/Pinguim deslizando.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
			this.channelDezlizando = SoundManager.PlaySceneSoundFX("Pinguim deslizando", false);
			// In this class the looping channel's volume is only ever set to 0.
			this.channelDezlizando.setVolume(0f);
			// Invisible walls don't stop it, so only solid tiles end its slide.
			base.ignoreCollisionWith.Add(typeof(InvisibleWall));
		}

		private void UpdateSmack()
		{
			// A smack holds it still with gravity off until the animation ends. Then it falls and
			// fades by 0.02 a tick, gone after about 50 ticks.
			base.Velocity = Vector2.Zero;
			base.ApplyGravity = false;
			if (animation.currentAnimation.isFinished)
			{
				base.ApplyGravity = true;
				animation.alpha -= 0.02f;
				if (animation.alpha <= 0f)
				{
					kill = true;
				}
			}
		}

		private void UpdateSlide()
		{
			if (base.OnGround && currentState.name == "slide2")
			{
				base.ChangeState("slide", true);
				channelDezlizando.setVolume(0f);
			}
			if (!base.OnGround && currentState.name == "slide")
			{
				base.ChangeState("slide2", true);
				channelDezlizando.setVolume(0f);
			}
			if (left)
			{
				base.Velocity.X = -speed;
			}
			else
			{
				base.Velocity.X = speed;
			}
			// The probe sits 2 units beyond the leading edge at mid-height.
			if (this.left && Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left - 2, this.collisionBounds.Center.Y)))
			{
				base.ChangeState("smack", true);
				this.channelDezlizando.stop();
				if (onScreen)
				{
					SoundManager.PlaySceneSoundFX("Pinguim parede").setVolume(0.7f);
				}
			}
			if (!this.left && Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y)))
			{
				base.ChangeState("smack", true);
				this.channelDezlizando.stop();
				if (onScreen)
				{
					SoundManager.PlaySceneSoundFX("Pinguim parede").setVolume(0.7f);
				}
			}
		}

		private void UpdateDed()
		{
			if (base.OnGround)
			{
				base.Velocity = Vector2.Zero;
				this.kill = true;
				// soundlessDeath is set by a hero contact, making this death effect silent.
				Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1f, soundlessDeath));
			}
		}

		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0)
			{
				return false;
			}
			// Invulnerability is always 300, whatever was passed, and a zero-damage hit still sets
			// it while returning false.
			this.invulTime = 300;
			if (damage > 0)
			{
				base.ChangeState("ded", true);
				this.ApplyGravity = true;
				this.channelDezlizando.stop();
				if (Sandbox.Self.hero.collisionBounds.Center.X > this.collisionBounds.Center.X)
				{
					base.Velocity.X = -1f;
					base.Velocity.Y = -3f;
				}
				else
				{
					base.Velocity.X = 1f;
					base.Velocity.Y = -3f;
				}
				return true;
			}
			return false;
		}

		public override void CalculateCollisionBounds()
		{
			// The 44x16 box hangs down from Position rather than being centred on it.
			this.collisionBounds = new Rectangle(Position.intX() - 22, Position.intY(), 44, 16);
		}

		public override void OnCollide(Tile tile)
		{
			base.OnCollide(tile);
		}

		public override void OnCollide(Object2D otherObject)
		{
			// Only a grounded slide hurts the hero; in the air or while smacking, contact does no
			// harm.
			if (otherObject is Hero && currentState.name == "slide")
			{
				(otherObject as Hero).Hurt(2, collisionBounds);
				soundlessDeath = true;
			}
			base.OnCollide(otherObject);
		}
	}
}

/*
 * A ground enemy run by a state machine: it idles until its idle clip finishes, then leaps at the
 * hero if the hero is close and any control switch is on, lands with a camera shake, and goes back
 * to idle. The state names and the animation names are the same strings, and each state's update
 * method reads that state's clip. A random roll in the constructor can make a glitched variant.
 * That variant uses another sprite sheet and a looping mid-air clip, deals no contact damage and
 * ignores Hurt. Death fades the gorilla out through the hurt state.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace MelneTia.Objects.Enemies
{
	internal class Gorilla : Enemy
	{
		/// <summary>
		/// Fixed in the constructor. When true, OnCollide deals no damage, Hurt always returns
		/// false, and UpdateAir swaps in the looping glitched clip.
		/// </summary>
		private bool _glitched;
		private Switch controlSwitch;
		/// <summary>
		/// Set only when a switch name was passed, so OnFinishIdle reads controlSwitch only after
		/// it was looked up.
		/// </summary>
		private bool haveControlSwitch;
		/// <summary>
		/// GlitchChance is the probability handed to RNG.NextBool, and the default 0 gives the
		/// normal gorilla. The texture prefix is needed in the base constructor call, before the
		/// instance exists, which is why GetPrefix is static.
		/// </summary>
		public Gorilla(string controlSwitch = "", float GlitchChance = 0f) : base(null, new Animation(Loader.LoadTexture(Gorilla.GetPrefix() + "gorila", Loader.ContentGroup.LEVEL)))
		{
			if (RNG.NextBool(GlitchChance))
			{
				this.animation.spriteSheet = Loader.LoadTexture("Enemies/Glitch_Gorila", Loader.ContentGroup.LEVEL);
				this._glitched = true;
				this.spriteLayer = 3;
			}
			else
			{
				// Only the normal variant is marked low priority; the glitched one instead draws
				// on sprite layer 3.
				this.lowPriority = true;
			}
			if (!string.IsNullOrEmpty(controlSwitch))
			{
				this.controlSwitch = SwitchManager.local.GetSwitch(controlSwitch);
				this.haveControlSwitch = true;
			}
			// Frame indices for the 61-entry idle clip: frames 0 to 5 at three entries each,
			// played twice, a hold on frame 0, then a run through frames 6 to 17.
			int[] idleFrames = new int[]
			{
				0,
				0,
				0,
				1,
				1,
				1,
				2,
				2,
				2,
				3,
				3,
				3,
				4,
				4,
				4,
				5,
				5,
				5,
				0,
				0,
				0,
				1,
				1,
				1,
				2,
				2,
				2,
				3,
				3,
				3,
				4,
				4,
				4,
				5,
				5,
				5,
				0,
				0,
				0,
				6,
				7,
				8,
				8,
				8,
				8,
				9,
				10,
				10,
				11,
				11,
				12,
				12,
				13,
				13,
				14,
				14,
				15,
				15,
				16,
				16,
				17
			};
			int[] prepareFrames = new int[]
			{
				0,
				1,
				2,
				2,
				3,
				4,
				5,
				6,
				7,
				6,
				7,
				6,
				8,
				9,
				10,
				11,
				8,
				9,
				10,
				11,
				5,
				4,
				3,
				2,
				2,
				3,
				4
			};
			// Only the idle clip has a completion callback, so the attack decision in OnFinishIdle
			// is made once per idle cycle rather than on every update.
			this.animation.AddAnimationC("idle", 64, 64, idleFrames, 2, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, new Action(this.OnFinishIdle));
			this.animation.AddAnimationC("attackPrepare", 110, 64, prepareFrames, 5, Animation.LoopType.FixedLastFrame, 0, 64, 0, 0, null);
			this.animation.AddAnimationC("attackAir", 110, 64, 2, 6, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
			this.animation.AddAnimationC("attackFall", 110, 64, 10, 3, Animation.LoopType.FixedLastFrame, 220, 128, 0, 0, null);
			this.animation.AddAnimationC("hurt", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 192, 0, 0, null);
			// This clip loops forever, so a glitched gorilla keeps animating in the air until
			// UpdateAir sees it land.
			this.animation.AddAnimationC("attackAirGlitched", 110, 64, 3, 6, Animation.LoopType.InfiniteLoop, 110, 192, 0, 0, null);
			this.AddState("idle", new Action(this.UpdateIdle));
			this.AddState("attackPrepare", new Action(this.UpdatePrep));
			this.AddState("attackAir", new Action(this.UpdateAir));
			// Both air states share UpdateAir, which handles the landing for either variant.
			this.AddState("attackAirGlitched", new Action(this.UpdateAir));
			this.AddState("attackFall", new Action(this.UpdateFall));
			this.AddState("hurt", new Action(this.UpdateHurt));
			this.ChangeState("idle", true);
			this.HP = 10;
			this.averageGoldDrop = 12f;
			SoundManager.CreateSound("LDH_GORILLA_BEAT", "Content/Sound/Level 2/Gorila batendo no peito.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Gorila bufada", "Content/Sound/Level 2/Gorila bufada.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Gorila impacto", "Content/Sound/Level 2/Gorila impacto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Gorila ataque", "Content/Sound/Level 2/Gorila ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}
		private static string GetPrefix()
		{
			// World 11 selects the beach sprite set; every other world uses the default enemy
			// folder.
			return (Sandbox.Self.nextWorld == 11) ? "Enemies/beach_" : "Enemies/";
		}
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}
		public override void CalculateCollisionBounds()
		{
			// A 24 by 48 box centred horizontally on Position, reaching 16 pixels above it and 32
			// below.
			this.collisionBounds = new Rectangle(this.Position.intX() - 12, this.Position.intY() - 16, 24, 48);
		}
		private void UpdateIdle()
		{
			// The exact match on 89 plays the snort once per idle pass, and only while the gorilla
			// is on screen.
			if (this.onScreen && this.animation.timeCounter == 89f)
			{
				SoundManager.PlaySceneSoundFX("Gorila bufada", false);
			}
		}
		private void OnFinishIdle()
		{
			bool canAttack = true;
			// With no switch, nothing blocks the attack; with a switch, the attack is blocked
			// while its value is false.
			if (this.haveControlSwitch && !this.controlSwitch.value)
			{
				canAttack = false;
			}
			// Distance counts both axes, so a hero 300 or more pixels away, even only vertically,
			// keeps the gorilla idle.
			if (canAttack && Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 300f)
			{
				this.ChangeState("attackPrepare", true);
				// Faces the hero before preparing; UpdatePrep later reads this flip to decide
				// which way to push the landing point.
				this.animation.flip = ((Sandbox.Self.hero.Position.X <= this.Position.X) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
				return;
			}
			this.ChangeState("hurt", true);
			this.ChangeState("idle", true);
		}
		private void UpdatePrep()
		{
			if (this.animation.timeCounter == 40f)
			{
				SoundManager.PlaySceneSoundFX("Gorila ataque", false).setVolume(0.6f);
			}
			if (this.animation.timeCounter == 72f)
			{
				SoundManager.PlaySceneSoundFX("LDH_GORILLA_BEAT", false).setVolume(0.6f);
			}
			if (this.animation.currentAnimation.isFinished)
			{
				// The landing point is computed once, when the preparation clip ends, so the hero
				// can move away during the leap.
				float targetX = Sandbox.Self.hero.Position.X;
				float distance = MathHelper.Distance(targetX, this.Position.X);
				// Keeps the landing at least 64 pixels from the hero, pushed in the facing
				// direction. Example: gorilla at X 500 facing right, hero at 530; distance 30
				// gives targetX 530 + 34 = 564.
				if (distance < 64f)
				{
					float direction = (this.animation.flip == SpriteEffects.None) ? -1f : 1f;
					targetX += (64f - distance) * direction;
				}
				// Limits the horizontal reach to 300 pixels either side of the start.
				targetX = MathHelper.Clamp(targetX, this.Position.X - 300f, this.Position.X + 300f);
				this.Velocity.Y = -6f;
				// Spreads the horizontal offset over 48 velocity steps; in the example, (564 -
				// 500) / 48 is about 1.33. The upward speed of 6 is fixed, so only the horizontal
				// part adapts to the target.
				this.Velocity.X = (targetX - this.Position.X) / 48f;
				this.animation.flip = ((this.Velocity.X <= 0f) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
				this.ChangeState("attackAir", true);
			}
		}
		private void UpdateAir()
		{
			// A glitched gorilla switches to the looping clip once the normal air clip has played
			// out.
			if (this._glitched && this.animation.animationEnded && this.animation.currentAnimation.name == "attackAir")
			{
				this.ChangeState("attackAirGlitched", true);
			}
			// Zeroing velocity on landing keeps the gorilla in place during the fall clip.
			if (this.OnGround)
			{
				this.Velocity = Vector2.Zero;
				this.ChangeState("attackFall", true);
				SoundManager.PlaySceneSoundFX("Gorila impacto", false);
				Sandbox.Self.cameraManager.ShakeCamera(12, 3f, false, false);
			}
		}
		private void UpdateFall()
		{
			if (this.animation.currentAnimation.isFinished)
			{
				this.ChangeState("idle", true);
			}
		}
		private void UpdateHurt()
		{
			// Fades by 0.1 alpha per update, so from full opacity it is removed after about ten
			// updates.
			this.animation.alpha -= 0.1f;
			if (this.animation.alpha <= 0f)
			{
				this.kill = true;
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			base.OnCollide(otherObject);
			// No contact damage once dead, while the fade-out runs.
			if (this.HP <= 0)
			{
				return;
			}
			if (!this._glitched && otherObject is Hero)
			{
				// Contact deals 5 during the leap and landing, and 3 in any other state.
				if (this.currentState.name == "attackAir" || this.currentState.name == "attackFall")
				{
					(otherObject as Hero).Hurt(5, this.collisionBounds, true, false, 1f, "", false, false);
					return;
				}
				(otherObject as Hero).Hurt(3, this.collisionBounds, true, false, 1f, "", false, false);
			}
		}
		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this._glitched)
			{
				return false;
			}
			// No damage is taken while in attackAir, while invulTime is above zero, or once dead.
			if (this.currentState.name != "attackAir" && this.invulTime <= 0 && this.HP > 0)
			{
				this.HP -= damage;
				this.invulTime = invulTime;
				this.tintTimer = 10;
				if (this.HP <= 0)
				{
					// Death spawns the effect once and switches to hurt, whose update fades the
					// gorilla out.
					Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
					this.ChangeState("hurt", true);
				}
				return true;
			}
			return false;
		}
	}
}

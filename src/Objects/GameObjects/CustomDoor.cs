/*
 * Runs a door-to-door teleport between two doors that share a name. Touching one while grounded
 * and pressing up starts a 260-frame sequence: the screen fades out, the hero is moved to the
 * paired door, the screen fades back in, then the hero and camera are released. A static flag lets
 * only one door run this sequence at a time. Doors of type 4 or 5 open when the hero uses them and
 * animate both ends. Other types open on their own once their target switch is on, or at once if
 * they have none. Initialize must run after every door exists so the pair can be found.
 */
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelneTia.Objects.GameObjects
{
	internal class CustomDoor : Door
	{
		/// <summary>
		/// Shared by all instances, so a second door cannot start a transition while one is
		/// running; localTransitioning marks the door that owns the running one.
		/// </summary>
		private static bool transitioning;
		private bool localTransitioning;
		private int transitionCounter;
		/// <summary>
		/// Filled in by Initialize as the paired door's position plus (16, 32); stays zero when no
		/// pair is found.
		/// </summary>
		public Vector2 targetPosition;
		private Rectangle bounds;
		/// <summary>
		/// Fade value for the transition, copied to Sandbox.transitionAlpha on every frame of the
		/// sequence.
		/// </summary>
		private float sAlpha;
		private bool ExitLookLeft;
		private CustomDoor otherDoor;
		public Animation anim;
		public Switch TargetSwitch;
		public int type;
		private bool theHeroOpensIt;
		private bool _closeWithTargetSwitch;
		/// <summary>
		/// Sheet layout depends on type: type 6 uses 74x133 frames (7 opening frames), types 4 and
		/// 5 use 64x105 (5 frames), any other type uses 64x96 (11 frames) plus an extra "open"
		/// animation; each "closing" plays the opening frames in reverse.
		/// </summary>
		public CustomDoor(Rectangle area, bool ExitLookLeft, string targetSwitch, int type, bool invertX, bool invertY, bool closeWithTargetSwitch) : base(area, ExitLookLeft)
		{
			this.anim = new Animation(Loader.LoadTexture("Objects/custom_door_" + type, Loader.ContentGroup.LEVEL));
			_closeWithTargetSwitch = closeWithTargetSwitch;
			if (type == 6)
			{
				this.anim.AddAnimationC("closed", 74, 133, 1, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("opening", 74, 133, 7, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("closing", 74, 133, new int[]
				{
					6,
					5,
					4,
					3,
					2,
					1,
					0
				}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			}
			else if (type == 5 || type == 4)
			{
				this.anim.AddAnimationC("closed", 64, 105, 1, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("opening", 64, 105, 5, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("closing", 64, 105, new int[]
				{
					4,
					3,
					2,
					1,
					0
				}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			}
			else
			{
				this.anim.AddAnimationC("closed", 64, 96, 1, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("opening", 64, 96, 11, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
				this.anim.AddAnimationC("open", 64, 96, 11, 6, Animation.LoopType.FixedLastFrame, 640, 0, 0, 0, null);
				this.anim.AddAnimationC("closing", 64, 96, new int[]
				{
					10,
					9,
					8,
					7,
					6,
					5,
					4,
					3,
					2,
					1,
					0
				}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			}
			this.type = type;
			this.anim.SetAnimation("closed", false);
			this.lowPriority = true;
			this.bounds = area;
			this.collidesWithSolid = false;
			// Shrinks the collision area by 10 pixels on both the left and the right, so a 64-wide
			// area becomes 44 wide and the hero must stand well inside the doorway.
			this.bounds.Inflate(-10, 0);
			if (Sandbox.Self.currentWorld == 9)
			{
				SoundManager.CreateSound("Porta de madeira", "Content/Sound/DLC_MORTOS/Porta abrindo.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				SoundManager.CreateSound("Porta Fechando", "Content/Sound/DLC_MORTOS/Porta fechando.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			else
			{
				SoundManager.CreateSound("Porta de madeira", "Content/Sound/Level 7/Porta de madeira.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			}
			this.ExitLookLeft = ExitLookLeft;
			// An empty name leaves TargetSwitch null, and Update then opens a switch-driven door
			// on its first frame without sound.
			if (targetSwitch != "")
			{
				this.TargetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
			}
			if (type == 4 || type == 5)
			{
				this.theHeroOpensIt = true;
			}
			if (invertX)
			{
				this.anim.flip = SpriteEffects.FlipHorizontally;
			}
			if (invertY)
			{
				this.anim.flip |= SpriteEffects.FlipVertically;
			}
		}
		public override void CalculateCollisionBounds()
		{
			this.collisionBounds = this.bounds;
		}
		public override void Initialize()
		{
			// Takes the first other Door with the same name and stops searching; otherDoor is set
			// only when that match is a CustomDoor.
			using (IEnumerator<Door> enumerator = Sandbox.Self.GetObjects<Door>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Door current = enumerator.Current;
					if (current.name == this.name && current != this)
					{
						this.targetPosition = current.Position + new Vector2(16f, 32f);
						if (current is CustomDoor)
						{
							this.otherDoor = (current as CustomDoor);
						}
						break;
					}
				}
			}
			// Sprite alignment for the taller sheets: type 5 moves up 3 pixels, and type 6 moves a
			// total of (-5, -34).
			if (this.type == 5 || this.type == 6)
			{
				this.Position.Y = this.Position.Y - 3f;
			}
			if (this.type == 6)
			{
				this.Position.X = this.Position.X - 5f;
				this.Position.Y = this.Position.Y - 31f;
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			// Entry also needs at least one true value in the hero's heroOnGroundInThePast
			// collection.
			if (otherObject is Hero && Controller.KeyPressed(KeyAction.Command.UP) && Sandbox.Self.hero.heroOnGroundInThePast.Contains(true))
			{
				// Switch-driven doors can be entered only once they are opening, or open for the
				// types that have that animation.
				if (this.anim.currentAnimation.name == "closed" && !this.theHeroOpensIt)
				{
					return;
				}
				if (this.anim.currentAnimation.name == "closing" && !this.theHeroOpensIt)
				{
					return;
				}
				if ((otherObject as Hero).currentState.name == "idle_locked")
				{
					return;
				}
				if ((otherObject as Hero).currentHP <= 0)
				{
					return;
				}
				if (!CustomDoor.transitioning)
				{
					CustomDoor.transitioning = true;
					this.localTransitioning = true;
					// Update counts this down one step per frame; the fade and teleport steps are
					// keyed to its values.
					this.transitionCounter = 260;
					if (this.theHeroOpensIt)
					{
						this.anim.SetAnimation("opening", false);
						this.otherDoor.anim.SetAnimation("opening", false);
						this.PlaySound();
					}
					Sandbox.Self.hero.Velocity = Vector2.Zero;
					Sandbox.Self.hero.ChangeState("walkingIn", false);
					// Moves the hero back to the previous position, undoing this frame's movement
					// into the door.
					Sandbox.Self.hero.Position = Sandbox.Self.hero.previousPosition;
					Sandbox.Self.cameraManager.overrideHorizontalState = new CameraManager.HorizontalState?(CameraManager.HorizontalState.CENTERED);
				}
			}
		}
		protected virtual void PlaySound()
		{
			if (Sandbox.Self.currentWorld == 9)
			{
				SoundManager.PlaySceneSoundFX("Porta de madeira", false);
				return;
			}
			SoundManager.PlaySceneSoundFX("Porta de madeira", false).setVolume(0.8f);
		}
		public override void Update(GameTime gameTime)
		{
			// Switch-driven doors open when the switch is on or absent; the sound plays only when
			// a switch caused it.
			if (this.TargetSwitch == null || this.TargetSwitch.value)
			{
				if (this.anim.Is("closed") && !this.theHeroOpensIt)
				{
					this.anim.SetAnimation("opening", false);
					if (this.TargetSwitch != null)
					{
						this.PlaySound();
					}
				}
			}
			// Only for doors built with closeWithTargetSwitch, and only from "opening", which
			// holds its last frame once it finishes.
			if (_closeWithTargetSwitch && TargetSwitch != null && !TargetSwitch.value)
			{
				if (this.anim.Is("opening"))
				{
					this.anim.SetAnimation("closing", false);
					this.PlaySound();
				}
			}
			// Timeline of the counter: at 259..180 the fade rises 0.0125 per frame (80 frames
			// reach 1.0) and the hero fades out; at 179 the hero teleports with alpha -0.5;
			// 178..61 holds; at 60..1 the fade drops by 1/60 to 0 and the hero's alpha gains 1/45
			// per frame, reaching about 0.83; at 0 control is released.
			if (CustomDoor.transitioning && this.localTransitioning)
			{
				this.transitionCounter--;
				if (this.transitionCounter <= 0)
				{
					CustomDoor.transitioning = false;
					this.localTransitioning = false;
					Sandbox.Self.hero.UnlockHero();
					Sandbox.Self.cameraManager.overrideHorizontalState = null;
					Sandbox.Self.cameraManager.gleyOffset = 0f;
					// The hero's facing and the camera's lead direction on exit both follow
					// ExitLookLeft.
					Sandbox.Self.hero.animation.flip = (this.ExitLookLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
					Sandbox.Self.cameraManager.horizontalState = (this.ExitLookLeft ? CameraManager.HorizontalState.FORWARD : CameraManager.HorizontalState.BACKWARDS);
					if (this.theHeroOpensIt)
					{
						this.anim.SetAnimation("closing", false);
						this.otherDoor.anim.SetAnimation("closing", false);
					}
				}
				else if (this.transitionCounter <= 60)
				{
					if (this.theHeroOpensIt && transitionCounter == 40)
					{
						SoundManager.PlaySceneSoundFX("Porta Fechando", false).setVolume(1f);
					}
					this.sAlpha -= 0.0166666675f;
					Sandbox.Self.hero.animation.alpha += 0.0222222228f;
				}
				else if (this.transitionCounter == 179)
				{
					Sandbox.Self.hero.Position = this.targetPosition;
					Sandbox.Self.hero.animation.alpha = -0.5f;
					Sandbox.Self.hero.ChangeState("walkingOut", false);
				}
				else if (this.transitionCounter >= 180)
				{
					this.sAlpha += 0.0125f;
					if (this.transitionCounter <= 260)
					{
						Sandbox.Self.hero.animation.alpha -= 0.01f;
					}
				}
				// Written on every transition frame, including the final one.
				Sandbox.Self.transitionAlpha = this.sAlpha;
			}
			this.anim.Update();
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			this.anim.Draw(spriteBatch, this.Position);
		}
	}
}

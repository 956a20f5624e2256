/*
 * Implements a pushable, breakable light block for a circuit puzzle. Each Update while unlit, it
 * reads the hero's state, two point casts and the held direction keys. VerifyPushing then starts
 * or advances a push, and VerifyEndPushing ends it when the input or state no longer fits. A
 * socket calls Lock to pin the block and mark it lit, which stops pushing, ignores sword hits and
 * fades its light in. When destroyed, it adds an invisible copy at its start position that
 * reappears after 60 frames, re-runs socket and path initialization and scatters shards.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
	internal class AlienBlock : DynamicObject, ILightSource, ISwordable {
		private PointLight light = new PointLight();

		/// <summary>
		/// The 32x32 square directly above the block; paths and sockets test against it, and the
		/// light is centered on it.
		/// </summary>
		public Rectangle circuitBounds;

		public bool isLit;

		private float lightIntensity;

		private int _damageTaken = 0;
		private int _invulCounter = 0;

		private Facing _pushedDirection;
		private int pushCounter = 25;
		/// <summary>
		/// Push windup: 25 means no push is in progress. It counts down while the hero presses
		/// against the block, and the block moves only once it reaches 0.
		/// </summary>
		private int _pushCounter = 25;
		private int _countToCancelPush = 0;



		/// <summary>
		/// Kept only to pass on to the respawned copy.
		/// </summary>
		private Vector2 targetPosition;

		private int invulCounter;

		private bool invisible;

		private List<Rectangle> particleTextureSources;

		private int damageTaken;

		private Vector2 initialPosition;

		private int respawnCounter;

		public AlienBlock(Vector2 position, float targetX, float targetY)
			: base(Loader.LoadTexture("Objects/alien_mirror", Loader.ContentGroup.LEVEL)) {
			Position = position;
			collidesWithSolid = true;
			isSolid = true;
			ApplyGravity = true;
			setOrigin(0f, 0f);
			isHookable = true;
			targetPosition = new Vector2(targetX, targetY);
			initialPosition = position;
			crushesVertically = true;
			crushesHorizontally = true;
			particleTextureSources = JewUtils.ShatterSource(texture, 6, 8);
		}

		public Light GetLight() {
			light.Color = new Color(128, 255, 255);
			light.Intensity = lightIntensity;
			light.Scale = new Vector2(64f, 64f);
			light.Enabled = true;
			light.Position = new Vector2(Position.X + 16f, (float)circuitBounds.Center.Y);
			light.ShadowType = MelneTia.Scenes.Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight() {
			if (MelneTia.Scenes.Sandbox.Self.EnableLighting) {
				light.Intensity = lightIntensity;
				light.Position = new Vector2(Position.X + 16f, (float)circuitBounds.Center.Y);
			}
		}

		public override void Update(GameTime gameTime) {
			UpdateLight();
			if (!isLit) {
				CalculateCollisionBounds();
				if (invisible) {
					respawnCounter++;
					if (respawnCounter >= 60) {
						alpha = 1f;
						invisible = false;
					}
				}
				if (invisible) {
					return;
				}
				if (invulCounter > 0) {
					invulCounter--;
				}

				string heroState = MelneTia.Scenes.Sandbox.Self.hero.currentState.name;
				// A leftward cast that hits this block means the hero stands to its right, and the
				// reverse holds for the other cast. The arguments below are passed crosswise so
				// each push direction pairs with the matching side.
				bool heroToRight = MelneTia.Scenes.Sandbox.Self.hero.PointCast(Facing.LEFT, this);
				bool heroToLeft = MelneTia.Scenes.Sandbox.Self.hero.PointCast(Facing.RIGHT, this);
				bool isPushingRight = Controller.KeyDown(KeyAction.Command.RIGHT);
				bool isPushingLeft = Controller.KeyDown(KeyAction.Command.LEFT);
				bool isPushingUp = Controller.KeyDown(KeyAction.Command.UP);
				bool isHeroAnimationPushing = heroState == "pushing";
				bool isHeroOnGround = MelneTia.Scenes.Sandbox.Self.hero.OnGround;
				VerifyPushing(heroState, heroToLeft, isPushingRight, heroToRight, isPushingLeft, isHeroOnGround);
				VerifyEndPushing(isHeroAnimationPushing, isHeroOnGround, isPushingLeft, isPushingRight, isPushingUp, heroToRight, heroToLeft);
			}
			// Eases 7% of the remaining gap per frame, toward full intensity when lit and toward
			// zero otherwise.
			lightIntensity = MathHelper.Lerp(lightIntensity, (float)(isLit ? 1 : 0), 0.07f);
			base.Update(gameTime);
		}

		/// <summary>
		/// Aiming or jumping states block pushing. Example: holding toward the block for 25 frames
		/// lowers the counter to 0, after which the block moves 1.5 pixels per frame and the hero
		/// changes to pushing; before that, the state is set with the extra true argument.
		/// </summary>
		private void VerifyPushing(string currentHeroState, bool pointCastRight, bool pressedRight, bool pointCastLeft, bool pressedLeft, bool isHeroOnGround) {
			if (!currentHeroState.Contains("hookshot")) {
				if (currentHeroState.Contains("crossbow")) {
					return;
				}
				if (currentHeroState.Contains("jump")) {
					return;
				}
				if (pointCastRight && pressedRight) {
					_pushCounter--;
					System.Console.WriteLine("PushCounter: " + _pushCounter.ToString());
					if(_pushCounter <= 0) {				
						_pushCounter = 0;
						Position.X += 1.5f;
						MelneTia.Scenes.Sandbox.Self.hero.ChangeState("pushing");
						_pushedDirection = Facing.RIGHT;
						return;
					}
					_pushedDirection = Facing.RIGHT;
					MelneTia.Scenes.Sandbox.Self.hero.ChangeState("pushing", true);
				}
				else if (pointCastLeft && pressedLeft) {
					_pushCounter--;
					if (_pushCounter <= 0) {
						_pushCounter = 0;
						Position.X -= 1.5f;
						_pushedDirection = Facing.LEFT;
						MelneTia.Scenes.Sandbox.Self.hero.ChangeState("pushing");
					}
					else {
						_pushedDirection = Facing.LEFT;
						MelneTia.Scenes.Sandbox.Self.hero.ChangeState("pushing", true);
					}

					
				}
			}
		}


		private void VerifyEndPushing(bool isHeroPushingAnimation, bool isHeroOnGround, bool pressedLeft, bool pressedRight, bool pressedUp, bool pointCastLeft, bool pointCastRight) {
			// There is nothing to end while the windup counter is at its idle value.
			if(_pushCounter == 25)
				return;

			if (isHeroPushingAnimation) {
				if (pressedUp) {
					EndPushing(true);
				}
				if(_pushedDirection == Facing.LEFT) {
					if (!pressedLeft || pressedRight) {
						EndPushing(true);
					}
					if (!pointCastLeft) {
						if (_countToCancelPush++ == 3) {
							EndPushing(true);
							return;
						}
					}
					_countToCancelPush = 0;
				}else if(_pushedDirection == Facing.RIGHT) {
					if (!pressedRight || pressedLeft) {
						EndPushing(true);
					}
					if (!pointCastRight) {
						if (_countToCancelPush++ == 3) {
							EndPushing(true);
							return;
						}
					}
					_countToCancelPush = 0;
				}

				
			}else {
				// The hero has left the pushing state, so only the counter is reset and the hero's
				// state is left unchanged.
				EndPushing(false);
			}
		}

		private void EndPushing(bool changeAnimation) {
			_pushCounter = 25;
			_countToCancelPush = 0;
			if (changeAnimation) {
				MelneTia.Scenes.Sandbox.Self.hero.ChangeState("idle");
			}			
		}




		public void Lock(int X) {
			// Subtracts half the 32-pixel width so the block is centered on X; while isLit holds,
			// Update skips bounds and push handling.
			Position.X = X - 16;
			isLit = true;
		}

		public override void CalculateCollisionBounds() {
			// A respawning, invisible block is not solid.
			isSolid = !invisible;
			collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position), 32, 32);
			circuitBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position) - 32, 32, 32);
		}

		public override void Draw(SpriteBatch spriteBatch) {
			if (!invisible) {
				Texture2D texture;
				// Flashes with the tint shader early in the 20-frame invulnerability window, while
				// the counter is above 12.
				if (invulCounter > 12) {
					ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
					texture = ExtensionMethods.ApplyShader(HeroGame.Self.ExtraBatch, this.texture, this.texture.Bounds, this.texture.Bounds, Color.White, ShaderManager.tintEffect, (RenderTarget2D)null);
				}
				else {
					texture = this.texture;
				}
				// The sheet holds two 32x64 frames, unlit then lit; drawing 32 pixels higher
				// covers both the block and its circuit square.
				spriteBatch.Draw(texture, new Vector2(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position) - 32), new Rectangle?(isLit ? new Rectangle(32, 0, 32, 64) : new Rectangle(0, 0, 32, 64)), Color.White);
			}
		}

		public override void OnCollide(Object2D otherObject) {
			if (otherObject is MelneTia.Objects.Events.KillTrigger) {
				kill = true;
			}
			base.OnCollide(otherObject);
		}

		public override void OnDestroy() {
			// The copy starts invisible and transparent, and its Update counts 60 frames before
			// showing it. Sockets and paths then re-gather their object lists.
			MelneTia.Scenes.Sandbox.Self.AddObject(new AlienBlock(initialPosition, targetPosition.X, targetPosition.Y) {
				invisible = true,
				alpha = 0f
			});
			foreach (AlienSocket socket in MelneTia.Scenes.Sandbox.Self.GetObjects<AlienSocket>()) {
				socket.Initialize();
			}
			foreach (AlienPath path in MelneTia.Scenes.Sandbox.Self.GetObjects<AlienPath>()) {
				path.Initialize();
			}
			foreach (Rectangle particleTextureSource in particleTextureSources) {
				// Shards spawn over the full 64-pixel-tall sprite area, not just the collision
				// square.
				Rectangle value = collisionBounds;
				value.Height += 32;
				value.Y -= 32;
				Vector2 position = RNG.NextVector2(value);
				Particle particle = new Particle(texture, position) {
					velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f)),
					acceleration = new Vector2(0f, 0.1f),
					alphaDecay = 0.025f,
					alpha = 1f,
					rotation = RNG.NextFloat(-0.2f, 0.2f),
					origin = new Vector2(0.5f, 0.5f)
				};
				particle.ChangeSourceRect(particleTextureSource);
				MelneTia.Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
			}
		}

		public void HitBySword() {
			if (invulCounter <= 0 && !isLit) {
				invulCounter = 20;
				damageTaken++;
				// A hit counts only outside the invulnerability window, and the fourth counted hit
				// breaks the block.
				if (damageTaken > 3) {
					kill = true;
				}
			}
		}
	}
}

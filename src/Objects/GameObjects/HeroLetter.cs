/*
 * A collectible letter that bobs on a sine wave at its start point and pulses a glow behind
 * itself. While on screen it adds a sparkle particle every 20 updates. When the hero touches it
 * while it is visible and not killed, it plays a sound, reports its index to the HUD letter box,
 * shows that box and turns invisible. After that it neither draws nor reacts. The index also picks
 * the texture that replaces the one loaded by the base constructor.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Audio;

namespace MelneTia.Objects.GameObjects
{
	class HeroLetter : Object2D
	{
		bool english;
		Texture2D glow;
		float glowScale;
		float floatCounter;
		Vector2 initialPosition;
		int particleCounter;
		private int _index;
		public bool visible;

        /// <summary>
        /// The base gets the h texture; the switch below swaps it by index, and any index outside 0
        /// to 4 keeps the h texture.
        /// </summary>
        public HeroLetter(int index, Vector2 position) : base(Loader.LoadTexture("Objects/h_letter", Loader.ContentGroup.LEVEL))
        {
            visible = true;
            glow = Loader.LoadTexture("Objects/itemGlow", Loader.ContentGroup.LEVEL);
            Position = initialPosition = position;
            SoundManager.CreateSound("LetterGet", "Content/Sound/All/Coin_G.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			_index = index;
			switch (index)
            {
				case 0:
					texture = Loader.LoadTexture("Objects/h_letter", Loader.ContentGroup.LEVEL);
				    break;
                case 1:
                    texture = Loader.LoadTexture("Objects/e_letter", Loader.ContentGroup.LEVEL);
                    break;
                case 2:
                    texture = Loader.LoadTexture("Objects/r_letter", Loader.ContentGroup.LEVEL);
                    break;
                case 3:
	                if (english)
		                texture = Loader.LoadTexture("Objects/o_letter", Loader.ContentGroup.LEVEL);
	                else
						texture = Loader.LoadTexture("Objects/o_letter", Loader.ContentGroup.LEVEL);
                    break;
                case 4:
	                if (english)
		                texture = Loader.LoadTexture("Objects/i_letter", Loader.ContentGroup.LEVEL);
	                else
		                texture = Loader.LoadTexture("Objects/o_letter", Loader.ContentGroup.LEVEL);
                    break;
            }
        }

        void CollectLetter()
        {
            SoundManager.PlaySceneSoundFX("LetterGet", false);
            // The index tells the HUD letter box which letter was collected.
            Sandbox.Self.hud.letterBox.GetLetter(_index);
            Sandbox.Self.hud.letterBox.Show();
            visible = false;
        }
        
		/// <summary>
		/// Bounds use the texture size at the current position, passed through CenterOnTopLeft.
		/// Sparkles are placed inside these bounds and the glow is centred on them.
		/// </summary>
		public override void CalculateCollisionBounds() => collisionBounds = new Rectangle(Position.intX(), Position.intY(), texture.Width, texture.Height).CenterOnTopLeft();

		public override void Update(GameTime gameTime)
		{
            particleCounter++;

            if (particleCounter == 20)
            {
                AddParticle();

                particleCounter = 0;
            }

            // Glow scale and bob share one phase. Scale ranges from 0.6 to 1.0 and the Y offset
            // from -3 to +3. At 0.06 per update, one full cycle takes about 105 updates.
            glowScale = 0.8f + ((float)Math.Sin(floatCounter) * 0.2f);
            floatCounter += 0.06f;

            // Position is rebuilt from initialPosition each update rather than accumulated, so the
            // bob cannot drift.
            Position.X = initialPosition.X;
            Position.Y = initialPosition.Y + (float)Math.Sin(floatCounter) * 3;

			base.Update(gameTime);
		}

		void AddParticle()
        {
            // Off-screen letters skip particle creation, but the 20-update counter still resets.
            if (!onScreen)
                return;

            AnimatedParticle part = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Animation.LoopType.LoopOnce);
            // About half the sparkles are rotated 45 degrees.
            part.angle = RNG.NextFloat(0f, 1f) > .5f ? 0f : MathHelper.PiOver4;
            part.color = Color.LightGoldenrodYellow;

            Sandbox.Self.particleLayers[3].AddSimpleParticle(part);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Once collected, visible is false, so the letter cannot be collected twice and the
            // base handler is skipped too.
            if (kill || !visible)
                return;

            if (otherObject is Hero)
            {
                CollectLetter();
            }

            base.OnCollide(otherObject);
        }

		public override void Draw(SpriteBatch spriteBatch)
        {
            if (visible)
            {
                spriteBatch.Draw(glow, collisionBounds.Center.ToVector2(), null, Color.LightGoldenrodYellow * 0.8f, 0f, new Vector2(glow.Width / 2f, glow.Height / 2f), glowScale, SpriteEffects.None, 0);
                base.Draw(spriteBatch);
            }
		}
    }
}

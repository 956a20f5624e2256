/*
 * Drives a crusher that repeats a cycle of 4 * duration frames: it waits, drops with an eased-in
 * motion to full height, holds, pulls back up, then starts over. currentHeight controls both the
 * collision rectangle and the stretched drawing. The sound state is static and shared by all
 * instances. Only instances marked responsibleForTheAudio register the sounds and trigger them,
 * and only while the "OnSalaDoTeto" switch is on.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.GameObjects
{
	internal class MovingCeiling : Object2D
	{
		private Vector2 initialPosition;
		private int currentHeight;
		private int maxHeight;
		private int counter;
		private int duration;
        private bool responsibleForTheAudio;
        /// <summary>
        /// Static, so it holds the switch looked up by the most recently built instance that is
        /// marked for audio.
        /// </summary>
        private static Switch onSalaDoTetoSwitch;
        private static FMOD.Channel channelMove;
        private static FMOD.Channel channelImpacto;

		public MovingCeiling(int tileHeight, int duration, Vector2 position, bool responsibleForTheAudio) : base(Loader.LoadTexture("Objects/7/crusher", Loader.ContentGroup.LEVEL))
		{
			// Height is given in 16-pixel tiles; for example, 5 tiles give 80 pixels.
			this.maxHeight = tileHeight * 16;
			this.duration = duration;
			this.Position = (this.initialPosition = position);
			this.isSolid = true;
			this.collidesWithSolid = false;
			this.setOrigin(0f, 0f);
			this.counter = 0;
			this.crushesVertically = true;
			this.spriteLayer = 1;
            this.responsibleForTheAudio = responsibleForTheAudio;
            StaticInitialize(responsibleForTheAudio);
		}

        private static void StaticInitialize(bool responsibleForTheAudio)
        {
            if (!responsibleForTheAudio) return;

            onSalaDoTetoSwitch = SwitchManager.local.GetSwitch("OnSalaDoTeto");
            SoundManager.CreateSound("Teto se movendo", "Content/Sound/Level 7/Teto se movendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Teto IMPAKTO", "Content/Sound/Level 7/Teto impacto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Starts a new sound only if none exists yet or the last one has finished, so repeated
        /// calls never stack.
        /// </summary>
        private static void PlayMoveSound()
        {
            if (!onSalaDoTetoSwitch.value) return;

            if (!channelMove.hasHandle())
            {
                channelMove = SoundManager.PlaySceneSoundFX("Teto se movendo", false);
            }
            else
            {
                bool isPlaying = false;
                channelMove.isPlaying(out isPlaying);
                if (!isPlaying)
                {
                    channelMove = SoundManager.PlaySceneSoundFX("Teto se movendo", false);
                }
            }
        }

        /// <summary>
        /// Same rule as PlayMoveSound, applied to the impact sound's channel.
        /// </summary>
        private static void PlayImpactoSound()
        {
            if (!onSalaDoTetoSwitch.value) return;

            if (!channelImpacto.hasHandle())
            {
                channelImpacto = SoundManager.PlaySceneSoundFX("Teto IMPAKTO", false);
            }
            else
            {
                bool isPlaying = false;
                channelImpacto.isPlaying(out isPlaying);
                if (!isPlaying)
                {
                    channelImpacto = SoundManager.PlaySceneSoundFX("Teto IMPAKTO", false);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            this.counter++;
            // With duration 60: frames 1..60 hold, 61..120 drop (move sound at 61, impact at 120),
            // 121..179 hold fully down, 180..240 rise, and 241 resets the counter to 0.
            if (counter > duration && counter <= duration * 2)
            {
                if (responsibleForTheAudio)
                {
                    if (counter == duration + 1)
                    {
                        PlayMoveSound();
                    }
                    else if (counter == duration * 2)
                    {
                        PlayImpactoSound();
                    }
                }
                
                // With t = counter - duration, the height grows as maxHeight * (t / duration)^2;
                // for example, t = 30 of 60 with maxHeight 80 gives 20.
                this.currentHeight = (int)Tween.QuadEaseIn((double)(this.counter - this.duration), 0.0, (double)this.maxHeight, (double)this.duration);
                this.crushesVertically = true;
            }
            else if (this.counter >= this.duration * 3 && this.counter <= this.duration * 4)
            {
                // The ceiling rises only while the hero is alive; otherwise it stays down while
                // the counter keeps running. It does not crush while rising.
                if (Sandbox.Self.hero.currentHP > 0)
                {
                    // The mirror of the drop: at counter 3 * duration the height is the full
                    // maxHeight, and it reaches 0 at 4 * duration.
                    this.currentHeight = this.maxHeight - (int)Tween.QuadEaseIn((double)(this.counter - this.duration * 3), 0.0, (double)this.maxHeight, (double)this.duration);
                    this.crushesVertically = false;
                }
            }
            else if (this.counter > this.duration * 4)
            {
                this.counter = 0;
            }
            base.Update(gameTime);
        }

		public override void CalculateCollisionBounds()
		{
			this.collisionBounds = new Rectangle((int)this.Position.X, (int)this.Position.Y, 32, this.currentHeight);
		}
		public override void OnCollide(Object2D otherObject)
		{
			base.OnCollide(otherObject);
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			// Recomputes the bounds first so the drawing matches this frame's height.
			this.CalculateCollisionBounds();
			// Above 32 pixels, the shaft tile (source x 32) is stretched from the starting Y down
			// to 32 pixels above the bottom; the 32-pixel head tile is always drawn with its
			// bottom on the collision bottom.
			if (this.currentHeight > 32)
			{
				spriteBatch.Draw(this.texture, new Rectangle(this.collisionBounds.Left, (int)this.initialPosition.Y, 32, this.currentHeight - 32), new Rectangle(32, 0, 32, 32), Color.White);
			}
			spriteBatch.Draw(this.texture, new Vector2((float)this.collisionBounds.Left, (float)(this.collisionBounds.Bottom - 32)), new Rectangle(0, 0, 32, 32), Color.White);
		}
	}
}

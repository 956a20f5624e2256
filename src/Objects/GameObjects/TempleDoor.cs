/*
 * A stone door that slides down by its own texture height to open and back up to close, driven by
 * SetDoorState. On the first moving update it plays a door sound, panned by direction, and sets a
 * shake flag. While that flag is set, Draw jitters the sprite by up to 2 pixels on each axis.
 * Reaching the end position stores Opened or Closed and clears the shake.
 */
using MelneTia.Core;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class TempleDoor : Object2D
    {
		public enum DoorState { Opening, Closing, Opened, Closed }
		Vector2 openedPos;
		Vector2 closedPos;
		float doorVelocity = 0.4f;
		DoorState doorState;
		bool shake;

		public TempleDoor(Vector2 position) : base(Loader.LoadTexture("Objects/pyramid_door_10"))
        {
			// The given point is shifted by half the texture on each axis, and the opened position
			// lies one full texture height lower.
			position += new Vector2(texture.Width / 2, texture.Height / 2);
			Position = closedPos = position;
			openedPos = closedPos + new Vector2(0, texture.Height);
			doorState = DoorState.Closed;
			shake = false;
			spriteLayer = 1;
			collidesWithSolid = false;
			ignoresCollision = true;
			SoundManager.CreateSound("doorFx", "Content/Sound/Level 10/LDH_STONE_DOOR.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

		public override void Update(GameTime gameTime)
		{
			if(doorState == DoorState.Opening)
			{
				// At 0.4 per update, a 64-pixel-tall door takes 160 updates to open. The >= test
				// accepts up to 0.4 of overshoot without snapping.
				Position.Y += doorVelocity;
				StartAnimation();
				if (Position.Y >= openedPos.Y)
				{
					doorState = DoorState.Opened;
					shake = false;
				}
			}
			else if (doorState == DoorState.Closing)
			{
				Position.Y -= doorVelocity;
				StartAnimation();
				if (Position.Y <= closedPos.Y)
				{
					doorState = DoorState.Closed;
					shake = false;
				}
			}
			base.Update(gameTime);
			
		}
		void StartAnimation()
		{
			// shake doubles as a played-once flag, so the sound plays again only after the door
			// has reached Opened or Closed.
			if (!shake)
			{
				var channel = SoundManager.PlaySceneSoundFX("doorFx", false);
				channel.setVolume(0.4f);
				if (doorState == DoorState.Closing)
					channel.setPan(0.5f);
				if(doorState == DoorState.Opening)
					channel.setPan(0.8f);
				shake = true;
			}
			
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (shake)
			{
				drawOffset.X = RNG.NextFloat(-2, 2);
				drawOffset.Y = RNG.NextFloat(-2, 2);
			}
			else
				drawOffset = Vector2.Zero;

			base.Draw(spriteBatch);
		}

		/// <summary>
		/// Opening or Closing resumes movement from the current position; Opened or Closed stop the
		/// door in place without snapping.
		/// </summary>
		public void SetDoorState(DoorState newDoorState)
		{
			doorState = newDoorState;
		}
	}
}

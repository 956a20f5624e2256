/*
 * Runs a solid platform that moves right from its start once the hero stands on it, and carries
 * along any dynamic objects resting on it. It speeds up by 0.01 per frame to 0.75, and once X
 * reaches targetX it slows by 0.01 per frame to a stop. A looping engine sound is unpaused only
 * while it moves fast enough and is on screen. ResetLift puts it back at the start.
 */
using MelneTia.Core;
using MelneTia.Engine.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelneTia.Objects.GameObjects
{
	internal class Lift : Object2D
	{
		private bool _activated;
		private bool _finished;
		private float _targetX;
		private float _engineOffset;
		private float _velocity;
		private Texture2D _engine;
		private FMOD.Channel _sound;
		/// <summary>
		/// Objects that have touched the lift; each frame of movement drops those no longer
		/// standing on it.
		/// </summary>
		private List<DynamicObject> _collidedObjects = new List<DynamicObject>();
		private Vector2 _startPosition;
		public Lift(Vector2 startPosition, float targetX) : base(Loader.LoadTexture("Objects/7/lift", Loader.ContentGroup.LEVEL))
		{
			this.Position = (this._startPosition = startPosition);
			this._targetX = targetX;
			this.setOrigin(0f, 0f);
			this._engine = Loader.LoadTexture("Objects/7/engine", Loader.ContentGroup.LEVEL);
			this.isSolid = true;
			this.collidesWithSolid = false;
			SoundManager.CreateSound("Engrenagens", "Content/Sound/Level 7/Engrenagens.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
			// The loop starts at construction, and Update sets its pause state on every frame.
			this._sound = SoundManager.PlaySceneSoundFX("Engrenagens", true);
		}
		public void ResetLift()
		{
			this.Position = this._startPosition;
			this._activated = false;
			this._finished = false;
			this._sound.setPaused(true);
			this._engineOffset = 0f;
			this.drawOffset.Y = 0f;
		}
		public override void Update(GameTime gameTime)
		{
			// The sound stays paused unless the lift is active.
			bool p = true;
			if (this._activated)
			{
				// Speeding up from 0 to 0.75 takes 75 frames.
				p = (this._velocity < 0.05f || !this.onScreen);
				if (this._velocity < 0.75f && !this._finished)
				{
					this._velocity += 0.01f;
				}
				if (this._finished && this._velocity > 0f)
				{
					this._velocity = this._velocity.StepTowards(0f, 0.01f);
				}
				this.Position.X += this._velocity;
				if (!this._finished)
				{
					// Shakes the body and the engine with values from RNG.NextInt(-1, 1) while
					// moving; once finished, the last offsets stay as they are.
					this.drawOffset.Y = (float)RNG.NextInt(-1, 1);
					this._engineOffset = (float)RNG.NextInt(-1, 1);
				}
				// Walks backwards so RemoveAt does not skip the next entry.
				for (int i = this._collidedObjects.Count - 1; i >= 0; i--)
				{
					if (this._collidedObjects[i].PointCast(Object2D.Facing.DOWN, this))
					{
						this._collidedObjects[i].Position.X += this._velocity;
					}
					else
					{
						this._collidedObjects.RemoveAt(i);
					}
				}
				// Slowing down starts only after targetX is reached, so from full speed the lift
				// coasts about 28 more pixels (0.74 + 0.73 + ... + 0).
				if (this.Position.X >= this._targetX)
				{
					this._finished = true;
				}
			}
			this._sound.setPaused(p);
			base.Update(gameTime);
		}
		public override void OnCollide(Object2D otherObject)
		{
			if (otherObject is Hero && (otherObject as Hero).PointCast(Object2D.Facing.DOWN, this))
			{
				this._activated = true;
			}
			if (otherObject is DynamicObject && !this._collidedObjects.Contains(otherObject))
			{
				this._collidedObjects.Add(otherObject as DynamicObject);
			}
			base.OnCollide(otherObject);
		}
		public override void CalculateCollisionBounds()
		{
			// Only a 24-pixel band starting 172 pixels below the top is solid, across the whole
			// texture width.
			this.collisionBounds = new Rectangle((int)this.Position.X, (int)this.Position.Y + 172, this.texture.Width, 24);
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			// The engine sprite is drawn 105 pixels right of and 16 above the lift, plus the shake
			// offset.
			spriteBatch.Draw(this._engine, new Vector2((float)((int)this.Position.X + 105), (float)((int)this.Position.Y - 16) + this._engineOffset), Color.White);
		}
	}
}

/*
 * Rotates a bridge 90 degrees around a pivot, clockwise or counter-clockwise, once every listed
 * switch is on. During the swing the hero is locked, the camera is held at a fixed point, and
 * three cogs plus an animated cog base turn. The swing uses a bounce ease and then snaps to its
 * exact final angle, releasing the hero and camera. Collision bounds are chosen from the
 * whole-degree angle. An angle of 180 throws WtfException.
 */
using MelneTia.Core;
using MelneTia.Engine.Utils;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
namespace MelneTia.Objects.GameObjects
{
	internal class RotatingBridge : Object2D
	{
		private bool _dropped;
		private bool _clockwise;
		private bool _flipped;
		/// <summary>
		/// Starts below zero, so for the first 100 frames (0.5 / 0.005) only the cogs turn; the
		/// swing itself takes another 200 frames.
		/// </summary>
		private float _dropCounter = -0.5f;
		private List<Switch> _switches;
		private List<Object2D> _cogs = new List<Object2D>();
		private Animation _cogBase;
		private int _initialAngle;
		private Vector2 _cameraOverridePosition;
		public RotatingBridge(string dropSwitches, Vector2 position, int initialAngle, bool clockwise, bool flipped) : base(Loader.LoadTexture("Objects/7/Bridge/dropBridge", Loader.ContentGroup.LEVEL))
		{
			this._switches = SwitchManager.local.GetSwitches(dropSwitches);
			this._dropped = false;
			if (flipped)
			{
				// The pivot point sits 8 pixels from the near end of the texture, measured from
				// its right end when flipped.
				this.Position = position + new Vector2((float)(this.texture.Width - 16), 16f);
				this.Origin = new Vector2((float)(this.texture.Width - 8), 16f);
			}
			else
			{
				this.Position = position + new Vector2(16f, 16f);
				this.Origin = new Vector2(8f, 16f);
			}
			this.isSolid = true;
			this._clockwise = clockwise;
			this.collidesWithSolid = false;
			// Rotation is held in degrees, which is what the 90 and % 360 checks below rely on.
			this.Rotation = (float)(this._initialAngle = initialAngle);
			this._flipped = flipped;
			this.effect = (flipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
			this._cogBase = new Animation(Loader.LoadTexture("Objects/7/Bridge/cog_sheet_2", Loader.ContentGroup.LEVEL));
			this._cogBase.AddAnimationC("anim1", 26, 25, new int[]
			{
				0,
				1,
				0,
				2
			}, 3, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			this._cogBase.SetAnimation("anim1", false);
			this._cogBase.flip = this.effect;
			this._cogBase.Update();
			this._cogs.Add(new Object2D(Loader.LoadTexture("Objects/7/Bridge/cog3", Loader.ContentGroup.LEVEL))
			{
				Position = this.Position + new Vector2(-11f, 10f)
			});
			this._cogs.Add(new Object2D(Loader.LoadTexture("Objects/7/Bridge/cog2", Loader.ContentGroup.LEVEL))
			{
				Position = this.Position + new Vector2(8f, 4f)
			});
			this._cogs.Add(new Object2D(Loader.LoadTexture("Objects/7/Bridge/cog1", Loader.ContentGroup.LEVEL))
			{
				Position = this.Position + new Vector2(0f, -10f)
			});
			this.spriteLayer = 4;
			this.Offset = new Rectangle(0, 1, 0, 0);
			this.CalculateCameraOverridePos(initialAngle);
		}
		private void CalculateCameraOverridePos(int initialAngle)
		{
			// Camera target for the swing: (90, -120) from the pivot, moved for the -90 clockwise
			// and 90 counter-clockwise setups.
			this._cameraOverridePosition = this.Position + new Vector2(90f, -120f);
			if (initialAngle == -90 && this._clockwise)
			{
				this._cameraOverridePosition.Y += 110f;
				this._cameraOverridePosition.X += -140f;
			}
			if (initialAngle == 90 && !this._clockwise)
			{
				this._cameraOverridePosition.Y += 60f;
			}
		}
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Returns early while any switch is off; an empty list counts as all on.
			using (List<Switch>.Enumerator enumerator = this._switches.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Switch current = enumerator.Current;
					if (!current.value)
					{
						return;
					}
				}
			}
			if (this._dropped)
			{
				return;
			}
			this.UpdateAnimation();
			Sandbox.Self.hero.LockHero();
			Sandbox.Self.camera.OverridePosition(this._cameraOverridePosition);
			if (this._dropCounter > 0f)
			{
				if (this._clockwise)
				{
					// BounceEaseOut(t, 0, 90, 1) gives an offset from 0 to 90 degrees that
					// overshoots and bounces near the end.
					this.Rotation = (float)this._initialAngle + (float)Tween.BounceEaseOut((double)this._dropCounter, 0.0, 90.0, 1.0);
				}
				else
				{
					this.Rotation = (float)this._initialAngle - (float)Tween.BounceEaseOut((double)this._dropCounter, 0.0, 90.0, 1.0);
				}
			}
			this._dropCounter += 0.005f;
			if (this._dropCounter >= 1f)
			{
				this._dropCounter = 1f;
				this._dropped = true;
				// Snaps to an exact multiple of 90 so CalculateCollisionBounds matches a case;
				// during the swing no case matches, and the earlier bounds stay in place.
				this.Rotation = this._initialAngle + (this._clockwise ? 90 : -90);
				Sandbox.Self.hero.UnlockHero();
				Sandbox.Self.camera.isOverrided = false;
				// Rounds the cogs to multiples of 90 degrees so they come to rest square.
				this._cogs[0].Rotation = (float)JewUtils.RoundToNearestMultiple(this._cogs[0].Rotation, 90);
				this._cogs[1].Rotation = (float)JewUtils.RoundToNearestMultiple(this._cogs[1].Rotation, 90);
				this._cogs[2].Rotation = (float)JewUtils.RoundToNearestMultiple(this._cogs[2].Rotation, 90);
			}
		}
		private void UpdateAnimation()
		{
			this._cogBase.Update();
			// Four degrees per frame, with neighboring cogs turning in opposite directions.
			this._cogs[0].Rotation -= 4f;
			this._cogs[1].Rotation += 4f;
			this._cogs[2].Rotation -= 4f;
		}
		public override void CalculateCollisionBounds()
		{
			// The cast truncates, and % keeps the sign, so -90 and 270 both map to the same case;
			// for example, -90 clockwise ends at 0, and 0 clockwise ends at 90.
			int angle = (int)this.Rotation % 360;
			if (!this._flipped)
			{
				switch (angle)
				{
					case 0:
						base.CalculateCollisionBounds();
						break;
					case 90:
						// A 30-wide strip hanging 230 pixels below the pivot.
						this.collisionBounds = new Rectangle((int)this.Position.X - 15, (int)this.Position.Y - 15, 30, 230);
						break;
					case -90:
					case 270:
						// A strip reaching 230 pixels above Y + 15, written with a negative height
						// and passed through NormalizeRectangle.
						this.collisionBounds = (new Rectangle((int)this.Position.X - 15, (int)this.Position.Y + 15, 30, -230).NormalizeRectangle());
						break;
					case -180:
					case 180:
						throw new WtfException();
				}
				return;
			}
			// When flipped, the cases for 90 and -90 swap, so the hanging strip and the raised
			// strip trade places.
			switch (angle)
			{
				case 0:
					base.CalculateCollisionBounds();
					break;
				case -90:
				case 270:
					this.collisionBounds = new Rectangle((int)this.Position.X - 15, (int)this.Position.Y - 15, 30, 230);
					break;
				case 90:
					this.collisionBounds = (new Rectangle((int)this.Position.X - 15, (int)this.Position.Y + 15, 30, -230).NormalizeRectangle());
					break;
				case -180:
				case 180:
					throw new WtfException();
			}
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			// The cog base is drawn on the same side as the pivot: 6 pixels right when flipped, 36
			// left otherwise, and 40 up.
			this._cogBase.Draw(spriteBatch, this.Position + new Vector2((float)(this._flipped ? 6 : -36), -40f));
			foreach (Object2D current in this._cogs)
			{
				current.Draw(spriteBatch);
			}
		}
	}
    /// <summary>
    /// Thrown by CalculateCollisionBounds when the bridge angle is 180 or -180.
    /// </summary>
    public class WtfException : Exception
    {
        public WtfException() : base("WTF Are you doing. It's wrong and you should be ashamed. Stop it right now") { }
    }
}

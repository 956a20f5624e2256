/*
 * Holds a bridge upright until every switch in its list is on, then plays a timed drop sequence:
 * the cogs spin, the hero is locked and the camera pinned, and after a delay the bridge rotates
 * from -90 to 0 degrees with impact sounds at set points. The constructor reads the switches once
 * and starts the bridge already lowered if they are all on. Update drives the sequence through
 * dropCounter and the played flags. CalculateCollisionBounds uses a tall upright box until dropped
 * is set, then the base bounds.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
	/// <summary>
	/// Represents a bridge node that drops when activated
	/// </summary>
	class DropBridge : Object2D
	{
		/// <summary>
		/// Each played flag makes its sound fire only once; dropped ends the sequence for good.
		/// </summary>
		bool dropped, played1, played2, played3, played4, played5;
		/// <summary>
		/// Starts negative, so the cogs turn for 100 updates (0.5 / 0.005) before the bridge starts
		/// to rotate, then the bridge takes 200 more updates to reach 1.
		/// </summary>
		float dropCounter = -0.5f;
		List<Switch> switches;
		List<Object2D> cogs = new List<Object2D>();
		Animation cogBase;

		/// <summary>
		/// Constructs a new bridge node object
		/// </summary>
		/// <param name="dropSwitches">The switches responsible for dropping the bridge.
		/// "switch1|switch2, switch3" means (switch1 AND switch2) OR (switch3)</param>
		/// <param name="position">Position of the object</param>
		public DropBridge(string dropSwitches, Vector2 position) : base(Loader.LoadTexture("Objects/dropBridge", Loader.ContentGroup.LEVEL))
		{
			switches = SwitchManager.local.GetSwitches(dropSwitches);

			dropped = false;
			Origin = new Vector2(8f, 16f);
			isSolid = true;
			collidesWithSolid = false;
			Position = position + new Vector2(16f, 16f);
			Rotation = -90f;

			cogBase = new Animation(Loader.LoadTexture("Objects/Bridge/cog_sheet_2"));
			cogBase.AddAnimationC("anim1", 26, 25, new int[] { 0, 1, 0, 2 }, 3, Animation.LoopType.InfiniteLoop);
			cogBase.SetAnimation("anim1");
			cogBase.Update();

			cogs.Add(new Object2D(Loader.LoadTexture("Objects/Bridge/cog3")) { Position = Position + new Vector2(-11, 10) });
			cogs.Add(new Object2D(Loader.LoadTexture("Objects/Bridge/cog2")) { Position = Position + new Vector2(8, 24) });
			cogs.Add(new Object2D(Loader.LoadTexture("Objects/Bridge/cog1")) { Position = Position + new Vector2(0, -10) });

			SoundManager.CreateSound("Cogs", @"Content/Sound/Level 1/bridge_mechanism.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("BridgeImpact", @"Content/Sound/Level 1/bridge_fall.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

			spriteLayer = 4;
			Offset = new Rectangle(0, 1, 0, 0);

			// With an empty switch list this stays true, so the bridge begins lowered.
			bool allDropped = true;
			foreach (Switch s in switches)
				if (s.value == false) allDropped = false;

			if (allDropped)
			{
				Rotation = 0f;
				dropped = true;
			}
		}

		/// <summary>
		/// Updates the object
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			foreach (Switch s in switches)
			{
				// Any switch that is off stops the update here, so the drop needs all switches on,
				// and turning one off mid-sequence freezes it where it is.
				if (s.value == false) return;
			}

			if (dropped) return;

			if (!played1)
			{
				SoundManager.PlaySound("Cogs", false, ChannelGroupManager.SceneFX).setPosition(2800, FMOD.TIMEUNIT.MS);
				played1 = true;
			}

			UpdateAnimation();

			Sandbox.Self.hero.LockHero();
			Sandbox.Self.camera.OverridePosition(Position + new Vector2(90f, -120f));

			// The tween arguments are time, start 0, change 90 and duration 1; the result is added
			// to the upright -90.
			if (dropCounter > 0f)
				Rotation = (-90f + (float)Tween.BounceEaseOut(dropCounter, 0, 90, 1));

			dropCounter += 0.005f;

			// Thresholds are in counter units; at 0.005 per update, 0.363 is reached about 73
			// updates after rotation begins.
			if (!played2 && dropCounter >= 0.363f)
			{
				SoundManager.PlaySound("BridgeImpact", false, ChannelGroupManager.SceneFX);
				played2 = true;
			}

			if (!played3 && dropCounter >= 0.728f)
			{
				SoundManager.PlaySound("BridgeImpact", false, ChannelGroupManager.SceneFX).setVolume(0.6f);
				played3 = true;
			}

			if (!played4 && dropCounter >= 0.912f)
			{
				SoundManager.PlaySound("BridgeImpact", false, ChannelGroupManager.SceneFX).setVolume(0.35f);
				played4 = true;
			}

			if (!played5 && dropCounter >= 0.98f)
			{
				SoundManager.PlaySound("BridgeImpact", false, ChannelGroupManager.SceneFX).setVolume(0.30f);
				played5 = true;
			}

			if (dropCounter >= 1f)
			{
				dropCounter = 1f;
				dropped = true;
				Rotation = 0f;
                Sandbox.Self.hero.UnlockHero();
				Sandbox.Self.camera.isOverrided = false;
				// The cogs turn 4 degrees per update, so this snaps them to an axis-aligned
				// resting angle.
				cogs[0].Rotation = cogs[0].Rotation.RoundToNearestMultiple(90);
				cogs[1].Rotation = cogs[1].Rotation.RoundToNearestMultiple(90);
				cogs[2].Rotation = cogs[2].Rotation.RoundToNearestMultiple(90);
			}
		}

		void UpdateAnimation()
		{
			cogBase.Update();

			cogs[0].Rotation -= 2 * 2;
			cogs[1].Rotation += 2 * 2;
			cogs[2].Rotation -= 2 * 2;
		}

		/// <summary>
		/// Updates the bounds
		/// </summary>
		public override void CalculateCollisionBounds()
		{
			if (dropped)
			{
				base.CalculateCollisionBounds();
				return;
			}

			// Upright bridge box: for Position (100, 200) it spans x 84 to 116 and y -72 to 184.
			collisionBounds = new Rectangle((int)Position.intX() - 16, (int)Position.intY() - 272, 32, 256);
		}

		/// <summary>
		/// Draws the object
		/// </summary>
		/// <param name="spriteBatch"></param>
		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			cogBase.Draw(spriteBatch, Position + new Vector2(-36, -40));
			foreach (Object2D cog in cogs)
			{
				cog.Draw(spriteBatch);
			}
		}
	}
}

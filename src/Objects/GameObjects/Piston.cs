/*
 * Pistons that animate downward when switches turn on. Piston watches one switch and plays its
 * drop once that switch is on. TriplePiston counts how many of its three switches are on and picks
 * the drop stage that matches. Each change of stage plays the same piston sound, and neither class
 * ever returns to idle.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
	class Piston : AnimatedObject
	{
		Switch targetSwitch;

		public Piston(string targetSwitch) : base(Loader.LoadTexture("Objects/piston_1"))
		{
			this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);

			animation.AddAnimationC("idle", 32, 32, 1, 6, Animation.LoopType.FixedLastFrame);
			animation.AddAnimationC("drop", 32, 32, 3, 7, Animation.LoopType.FixedLastFrame);
			animation.SetAnimation("idle");

			SoundManager.CreateSound("Fornalha pistao descendo", @"Content/Sound/Level 1/Fornalha pistao descendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public override void Update(GameTime gameTime)
		{
			// Checking the current animation limits the sound and SetAnimation to the first update
			// the switch reads on; switching it off later leaves the piston down.
			if (targetSwitch.value == true && !animation.Is("drop"))
			{
				animation.SetAnimation("drop");
				SoundManager.PlaySound("Fornalha pistao descendo", false, ChannelGroupManager.SceneFX);
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Draws only the animation at Position, without the base sprite.
			animation.Draw(spriteBatch, Position);
		}
	}

	class TriplePiston : AnimatedObject
	{
		List<Switch> targetSwitches = new List<Switch>();

		public TriplePiston(string targetSwitch1, string targetSwitch2, string targetSwitch3) : base(Loader.LoadTexture("Objects/piston_3"))
		{
			targetSwitches.Add(SwitchManager.local.GetSwitch(targetSwitch1));
			targetSwitches.Add(SwitchManager.local.GetSwitch(targetSwitch2));
			targetSwitches.Add(SwitchManager.local.GetSwitch(targetSwitch3));

			animation.AddAnimationC("idle", 64, 32, 1, 10, Animation.LoopType.FixedLastFrame);
			animation.AddAnimationC("drop1", 64, 32, 3, 10, Animation.LoopType.FixedLastFrame, 0, 0);
			animation.AddAnimationC("drop2", 64, 32, 3, 10, Animation.LoopType.FixedLastFrame, 128, 0);
			animation.AddAnimationC("drop3", 64, 32, 3, 10, Animation.LoopType.FixedLastFrame, 256, 0);
			animation.SetAnimation("idle");

			SoundManager.CreateSound("Fornalha pistao descendo", @"Content/Sound/Level 1/Fornalha pistao descendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public override void Update(GameTime gameTime)
		{
			// The count is recomputed every update, so the stage follows the current total: two
			// switches on selects drop2 whatever order they turned on in.
			int numberOfKeys = 0;

			foreach (Switch s in targetSwitches)
			{
				if (s.value == true) numberOfKeys++;
			}

			// A count of 0 matches no branch, so the last drop stage stays shown.
			if (numberOfKeys == 1 && !animation.Is("drop1"))
			{
				SoundManager.PlaySound("Fornalha pistao descendo", false, ChannelGroupManager.SceneFX);
				animation.SetAnimation("drop1");
			}
			else if (numberOfKeys == 2 && !animation.Is("drop2"))
			{
				SoundManager.PlaySound("Fornalha pistao descendo", false, ChannelGroupManager.SceneFX);
				animation.SetAnimation("drop2");
			}
			else if (numberOfKeys == 3 && !animation.Is("drop3"))
			{
				SoundManager.PlaySound("Fornalha pistao descendo", false, ChannelGroupManager.SceneFX);
				animation.SetAnimation("drop3");
			}

			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			animation.Draw(spriteBatch, Position);
		}

	}
}

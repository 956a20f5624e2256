/*
 * Sets up an alien-styled CustomDoor. The old flag picks one of two sheets, the constructor builds
 * closed, opening and closing animations from 64x96 frames, and the door plays its own opening
 * sound at 0.4 volume.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects {
	internal class AlienDoor : CustomDoor {
		public AlienDoor(Rectangle area, bool ExitLookLeft, string targetSwitch, bool old, bool closeWithTargetSwitch)
			: base(area, ExitLookLeft, targetSwitch, 1, false, false, closeWithTargetSwitch) {
			string assetName = old ? "Objects/alienDoor2" : "Objects/alienDoor";
			anim = new Animation(Loader.LoadTexture(assetName, Loader.ContentGroup.LEVEL));
			anim.AddAnimationC("closed", 64, 96, 1, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (System.Action)null);
			anim.AddAnimationC("opening", 64, 96, 9, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, (System.Action)null);
			// Closing plays the nine opening frames in reverse, 8 down to 0, and holds the last
			// one.
			anim.AddAnimationC("closing", 64, 96, new int[9]{
				8,
				7,
				6,
				5,
				4,
				3,
				2,
				1,
				0
			}, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, (System.Action)null);
			anim.SetAnimation("closed", false);
			  SoundManager.CreateSound("Porta alien abrindo", "Content/Sound/Level 8/Ato 2/Porta alien abrindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public override void Initialize() {
			base.Initialize();
			// Shifts the position set by the base initialization 16 pixels to the right.
			targetPosition.X += 16f;
		}

		protected override void PlaySound() {
	          SoundManager.PlaySceneSoundFX("Porta alien abrindo", false).setVolume(0.4f);
        }
	}
}

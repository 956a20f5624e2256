/*
 * Plays the one-shot "splash" animation from the sand splash sheet and flags itself for removal
 * when that animation finishes.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using FMOD;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
	class Sandsplash : AnimatedObject
	{

        public Sandsplash() :
            base(Loader.LoadTexture("Objects/sandSplash", Loader.ContentGroup.LEVEL))
		{
			//sandsplashing
			animation.AddAnimationC("splash", 46, 28, 7, 3, MelneTia.Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
			animation.SetAnimation("splash");
        }

	}
}

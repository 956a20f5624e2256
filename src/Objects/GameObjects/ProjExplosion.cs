/*
 * A one-shot explosion animation placed at a given position that marks itself killed when the
 * animation finishes, through the callback passed to AddAnimationC.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class ProjExplosion : AnimatedObject {
        public ProjExplosion(Vector2 position) : base(Loader.LoadTexture("Objects/alien_proj_explosion", Loader.ContentGroup.LEVEL)) {
            animation.AddAnimationC("idle", 54, 54, 5, 5, Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => kill = true);
            animation.SetAnimation("idle");
            Position = position;
            spriteLayer = 4;
        }
    }
}

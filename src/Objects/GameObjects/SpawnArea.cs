/*
 * Places the hero at the level's spawn point for the current checkpoint. An instance whose index
 * differs from the sandbox checkpoint kills itself on construction. The matching one, in
 * Initialize, moves the hero, the camera and the hero's ground position here, optionally faces the
 * hero left, and then kills itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Scenes;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.GameObjects
{
    class SpawnArea : Object2D
    {
        bool facingLeft;

        public SpawnArea(int index, bool facingLeft)
            : base(null)
        {

            if (Sandbox.Self.checkPoint != index)
                kill = true;

            this.facingLeft = facingLeft;
        }

        public override void Initialize()
        {
            if (kill)
                return;

            Sandbox.Self.hero.Position = Position;
            Sandbox.Self.camera.HardsetPosition(Position);
            Sandbox.Self.hero.ByPassLasyGroundPosition(Position);

            if (facingLeft)
                Sandbox.Self.hero.animation.flip = SpriteEffects.FlipHorizontally;

            // Removed right after placement, so the hero is moved only once.
            kill = true;

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (kill) return;

            base.Update(gameTime);
        }
    }
}

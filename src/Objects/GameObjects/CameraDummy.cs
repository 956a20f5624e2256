/*
 * An invisible pacing object that the camera follows. Creating one relinks the camera to it. It
 * starts at X 320 and moves right by speed on every update, so changing speed changes the scroll
 * rate.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class CameraDummy : Object2D {
        public float speed = 3;

        public CameraDummy() : base() {
            Sandbox.Self.cameraManager.linkedObject = this;
            Position.X = 320;
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime) {
            Position.X += speed;
            base.Update(gameTime);
        }
    }
}

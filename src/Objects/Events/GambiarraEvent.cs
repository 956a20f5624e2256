/*
 * When the hero enters its area, sets the shared parallax gambiarraOffset to 592, moves the hero
 * to X 14600 and snaps the camera, then runs the base trigger handling; it is marked repeatable.
 */
using MelneTia.Engine;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.Events
{
    class GambiarraEvent : EventTrigger
    {
        private int index;
        private CheckPointFlag flag;

        public GambiarraEvent(Rectangle area, int index)
            : base(area, false)
        {
            this.index = index;
            repeatable = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void OnTriggerEvent()
        {
            ParallaxTexture.gambiarraOffset = 592;

            Sandbox.Self.hero.Position.X = 14600f;
            // Reads the X set just above, so the camera is placed at (14645, 844).
            Sandbox.Self.camera.HardsetPosition(new Vector2(Sandbox.Self.hero.Position.X + 45, 844f));
            base.OnTriggerEvent();
        }
    }
}

/*
 * Launches an AlienTorpedo from 64 pixels past the camera's right edge at a random height.
 * Launches speed up over time: each one cuts the interval by one, down to a floor of 40. When
 * built with isArea, it counts only while the camera overlaps the area.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class ProjectileGenerator : Object2D {
        int counter;
        int interval;

        bool isActive;

        Rectangle area;
        bool isArea;

        public ProjectileGenerator(bool isArea, Rectangle area, int interval) {
            this.interval = interval;
            this.isArea = isArea;
            this.area = area;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Update(GameTime gameTime) {
            if (isArea) {
                if (!Sandbox.Self.camera.GetCameraBounds().Intersects(area)) return;
            }
            counter++;
            // The comparison is strict, so a launch happens every interval + 1 updates. With
            // interval 100 the first torpedo fires on the 101st update, and the interval then
            // becomes 99.
            if (counter > interval) {
                counter = 0;
                interval -= 1;
                if (interval < 40) interval = 40;
                Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
                // Horizontal speed is between -3 and -2, with no vertical motion.
                AlienTorpedo torpedo = new AlienTorpedo(RNG.NextVector2(-3f, -2f, 0, 0));
                torpedo.Position = new Vector2(cameraBounds.Right + 64, RNG.NextFloat(cameraBounds.Top, cameraBounds.Bottom));
                Sandbox.Self.AddObject(torpedo);
            }
            base.Update(gameTime);
        }

        public override void Trigger() {
            isActive = true;
            base.Trigger();
        }
    }
}

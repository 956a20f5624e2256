/*
 * Spawns a meteorite just past the camera's right edge every interval updates, either always or
 * only while the camera overlaps a given area. Each meteorite is initialised here before being
 * added, since Meteorite needs its SuperHero reference first.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class MeteoriteSpawner : Object2D {
        int counter;
        int interval;

        bool areaEffect;
        Rectangle area;

        public MeteoriteSpawner(bool areaEffect, Rectangle area, int interval) {
            this.interval = interval;
            // An interval of 0 falls back to 150 updates.
            if (this.interval == 0) this.interval = 150;
            ignoresCollision = true;
            collidesWithSolid = false;
            this.areaEffect = areaEffect;
            this.area = area;
        }

        public override void Update(GameTime gameTime) {
            Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
            // Because && binds tighter than ||, counting happens when areaEffect is off, or when
            // it is on and the camera overlaps the area.
            if (areaEffect && cameraBounds.Intersects(area) || !areaEffect) {
                counter++;
                if (counter >= interval) {
                    counter = 0;
                    Meteorite meteorite = new Meteorite(0, 0);
                    meteorite.Initialize();
                    meteorite.Position = new Vector2(cameraBounds.Right + 80, RNG.NextFloat(cameraBounds.Top, cameraBounds.Bottom));
                    // Overrides the zero velocity given to the constructor: X between -4 and 0, Y
                    // between -1.25 and 1.25.
                    meteorite.Velocity = RNG.NextVector2(-4, 0, -1.25f, 1.25f);
                    Sandbox.Self.AddObject(meteorite);
                }
            }
        
            base.Update(gameTime);
        }
    }
}

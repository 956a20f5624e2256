/*
 * Timer that releases penguins walking left or right from its position, depending on where the
 * hero and the camera are. SpawnPenguin builds a strip of the given width that reaches out from
 * the spawner in the walk direction and runs 360 pixels down from the camera's top, and it checks
 * the hero against this strip.
 */
using MelneTia.Scenes;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class PenguinSpawner : Object2D
    {
        private float speed;
        private int width;
        private bool left;
        private int counter; 
        private int interval;
        private bool onScreen;
        public PenguinSpawner(float speed, bool left, float interval, int width, bool onScreen) : base (null)
        {
            this.onScreen = onScreen;
            this.speed = speed;
            this.left = left;
            // Ticks are the interval times 75. Starting the counter at the interval makes the
            // first attempt happen on the first update: an interval of 2 gives 150, the first
            // update reaches 151, spawns and leaves 1.
            this.interval = (int) (interval * 75);
            this.width = width;
            counter = this.interval;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            if(counter > interval)
            {
                // Subtracting rather than zeroing keeps the leftover tick.
                counter -= interval;
                SpawnPenguin();
            }
            base.Update(gameTime);
        }

        private void SpawnPenguin()
        {
            Rectangle spawnArea = new Rectangle(Position.intX(),Sandbox.Self.camera.GetCameraBounds().Top, left ? -width : width, 360).NormalizeRectangle();
            // No penguin spawns while the hero is within 80 pixels.
            if(Vector2.Distance(collisionBounds.Center.ToVector2(),Sandbox.Self.hero.Position) < 80)
            {
                return;
            }
            // With onScreen set, a penguin spawns if the hero is in the strip or the spawner is
            // visible. Without it, a penguin spawns only when the hero is in the strip and the
            // spawner is out of view.
            if (onScreen)
            {
                if(Sandbox.Self.hero.collisionBounds.Intersects(spawnArea) || Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint()))
                {
                    Penguin penguin = new Penguin(left, speed)
                    {
                        Position = Position
                    };
                    Sandbox.Self.AddObject(penguin);
                }
            }else
            {
                if (Sandbox.Self.hero.collisionBounds.Intersects(spawnArea))
                {
                    if (!Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint()))
                    {
                        Penguin penguin = new Penguin(left, speed)
                        {
                            Position = Position
                        };
                        Sandbox.Self.AddObject(penguin);
                    }
                }
            }
          
        }
    }
}

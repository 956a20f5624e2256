/*
 * Falling-log platforms. LogArea reads a list of "x,y" pairs separated by ';', where X is the
 * spawn X and Y is the counter value at which to spawn. On frames when the hero is inside the area
 * and the camera bottom is below spawnY, it spawns the matching log and advances the counter. Each
 * Log falls one pixel per frame as a semi-solid platform and carries a hero standing on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    class LogArea : Object2D
    {
        List<Point> logPatterns = new List<Point>();
        bool heroOnArea;
        int spawnY;
        int counter = 0;

        public LogArea(Rectangle area, string logPatterns, int spawnY)
            : base(null)
        {
            this.spawnY = spawnY;
            var patterns = logPatterns.Split(';');
            foreach (var pattern in patterns)
            {
                var pointText = pattern.Split(',');
                // int.Parse throws if a pair is not two integers.
                var point = new Point(int.Parse(pointText[0]), int.Parse(pointText[1]));
                this.logPatterns.Add(point);
            }
            collisionBounds = area;
        }

        public override void Update(GameTime gameTime)
        {
            if (heroOnArea)
            {
                if (Sandbox.Self.camera.GetCameraBounds().Bottom > spawnY)
                {
                    // Searching from the end spawns at most one log per tick, the last pattern
                    // that matches.
                    for (int i = logPatterns.Count - 1; i >= 0; i--)
                    {
                        if (logPatterns[i].Y == counter)
                        {
                            SpawnLog(i);
                            break;
                        }
                    }
                    // The cycle length comes from the last entry's Y. With "40,10;200,70", the
                    // counter reaches 71 and is reset to 0, then raised to 1.
                    if (counter > logPatterns.Last().Y)
                        counter = 0;
                    counter++;
                    // Cleared every tick, so the counter moves only on frames when OnCollide saw
                    // the hero again.
                    heroOnArea = false;
                }
            }

            base.Update(gameTime);
        }
        void SpawnLog(int i)
        {
            Log newLog = new Log(new Vector2(logPatterns[i].X, spawnY), collisionBounds.Bottom);
            Sandbox.Self.AddObject(newLog);
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                heroOnArea = true;
            }
            base.OnCollide(otherObject);
        }
    }
    class Log : Object2D
    {
        int maxY;
        bool heroHere;
        public Log(Vector2 position, int maxY)
            : base(Loader.LoadTexture("Objects/log", Loader.ContentGroup.LEVEL))
        {
            Position = position;
            this.maxY = maxY;
            isSolid = false;
            isSemiSolid = true;
            collidesWithSolid = false;
            spriteLayer = 1;

            setOrigin(0,0);
        }

        public override void Update(GameTime gameTime)
        {
            // A log is removed only after passing the area bottom and once its top is more than 80
            // below the camera.
            Position.Y += 1;
            if (Position.Y > maxY)
            {
                if (collisionBounds.Top > Sandbox.Self.camera.GetCameraBounds().Bottom + 80)
                {
                    kill = true;
                }
            }

            if (heroHere)
            {
                // A hero standing on the log is moved by the log's change from previousPosition
                // this frame, so it rides along.
                Sandbox.Self.hero.Position += Position - previousPosition;
                heroHere = false;
            }
            base.Update(gameTime); 
        }


        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                heroHere = true;
            }
            base.OnCollide(otherObject);
            
        }

    }
}

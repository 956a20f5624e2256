/*
 * A semi-solid platform top that still catches the hero when the hero moves fast relative to it.
 * CaupturePreviusPosition must run before the platform moves, so that UpdateLavaGeyser can
 * subtract this frame's platform movement. UpdateLavaGeyser walks the hero's path since the last
 * frame. It forces a collision at the first point where the hero moves down relative to the
 * platform while the hero's bottom is still above the platform's bottom.
 */
using MelneTia.Engine.Utils;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects
{
    class GeyserTop : Object2D
    {
        private Rectangle _heroNearDetector;
        private Hero _heroRef;

        public GeyserTop() : base(null)
        {
            isSemiSolid = true;
            ignoreCollisionWith.Add(typeof(LavaArea));
        }

        public override void Initialize()
        {
            _heroRef = Sandbox.Self.hero;
            base.Initialize();
        }

        public void SetCollisionBounds(Rectangle newBounds)
        {
        }

        public override void CalculateCollisionBounds()
        {
            // Leaves collisionBounds as set elsewhere and only derives a detector 25 px larger on
            // each side, which limits the path check to a hero near the platform.
            _heroNearDetector = collisionBounds;
            _heroNearDetector.Inflate(25, 25);
        }

        public void UpdateLavaGeyser()
        {
            if (!_heroNearDetector.Intersects(Sandbox.Self.hero.collisionBounds)) return;


            Vector2 skidPosition = _heroRef.Position - _heroRef.Velocity;

            Line skidLine = new Line(skidPosition.intX(), skidPosition.intY(), _heroRef.Position.intX(),
                _heroRef.Position.intY());
            int num = skidLine.points.Count;
            for (int index = 0; index < num; ++index)
            {
                Point point = skidLine.points[index];
                // Clamping makes the first point compare with itself, so its delta is 0.
                Point previusPoint = skidLine.points[MathHelper.Clamp(index - 1, 0, num)];
                // Despite its name, this is the platform's own vertical movement since the
                // captured position. A hero step of +1 while the platform rises 2 gives a net of
                // 3.
                float heroDeltaY = (collisionBounds.Center.Y - previousPosition.Y);
                int deltaY = point.Y - previusPoint.Y;
                float netVelocity = deltaY - heroDeltaY;

                if (netVelocity > 0f)
                {
                    if (SimulatedHeroCollisionBounds(point).Bottom < collisionBounds.Bottom)
                    {
                        Physics.Collide(this, _heroRef);
                        return;
                    }
                }
            }
        }

        private Rectangle SimulatedHeroCollisionBounds(Point simulatedHeroPos)
        {

            if (_heroRef.currentState.name != "take_cover")
            {
                // Both shapes end at point.Y + 31 (-17 + 48 and 6 + 25), so only the height
                // differs between standing and take_cover.
                return new Rectangle(simulatedHeroPos.X - 10, simulatedHeroPos.Y - 17, 20, 48);
            }
            else
            {
                return new Rectangle(simulatedHeroPos.X - 10, simulatedHeroPos.Y + 6, 20, 25);
            }
        }

        public void CaupturePreviusPosition()
        {
            previousPosition = collisionBounds.Center.ToVector2();
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }
    }

}

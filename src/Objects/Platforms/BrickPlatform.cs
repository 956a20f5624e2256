/*
 * A solid platform that moves at a fixed speed along its template's polyline of waypoints and
 * carries dynamic objects standing still on top. The plats string can spawn extra copies on the
 * same path, each started at its own waypoint index. Each Update either snaps onto the current
 * waypoint and picks the next, or steps toward it and shifts riders by the same movement.
 */
namespace MelneTia.Objects.Platforms
{
    using System.Collections.Generic;
    using System.Linq;
    using DumaCommon.Engine.Tilemap;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class BrickPlatform : Object2D
    {
        private int velocity;
        private List<Vector2> waypoints;
        public int currentWaypoint;
        private bool going = true;
        private int nudgeCounter;

        public BrickPlatform(Vector2 position, ObjectTemplate template, int velocity, string plats)
            : base(Loader.LoadTexture("Objects/brickPlat", Loader.ContentGroup.LEVEL))
        {
            // Waypoints are stored in world space: each polyline point is offset by position.
            Vector2[] waypoints = new Vector2[template.Polyline.Count];
            template.Polyline.CopyTo(waypoints);
            this.waypoints = waypoints.ToList();
            for (int i = 0; i < this.waypoints.Count; i++)
            {
                this.waypoints[i] += position;
            }

            // plats is a comma list of waypoint indices. For "0,2,4", this platform targets
            // waypoint 0 and two copies are added at waypoints 2 and 4. Copies get an empty
            // string, so they spawn no copies of their own. int.Parse throws on any non-numeric
            // entry.
            if (plats != "")
            {
                Queue<string> platform_indices = new Queue<string>(plats.Split(','));

                currentWaypoint = int.Parse(platform_indices.Dequeue());

                while (platform_indices.Count > 0)
                {
                    BrickPlatform newplat = new BrickPlatform(position, template, velocity, "");
                    newplat.currentWaypoint = int.Parse(platform_indices.Dequeue());
                    newplat.CorrectPosition();
                    Sandbox.Self.AddObject(newplat);
                }
            }

            this.isSolid = true;
            this.collidesWithSolid = false;
            this.velocity = velocity;
            this.Position = position;
            this.setOrigin(0.5f, 0);
        }

        public void CorrectPosition()
        {
            this.Position = this.waypoints[this.currentWaypoint];
        }

        public override void Update(GameTime gameTime)
        {
            if (this.nudgeCounter > 0)
            {
                this.nudgeCounter--;
                // Integer division: counts 7..0 give offsets 3,3,2,2,1,1,0,0, so the platform dips
                // and rises back over 8 updates.
                this.drawOffset = new Vector2(0, this.nudgeCounter / 2);
            }

            // The platform counts as arrived when within one step of the target, so it never
            // overshoots. That update then returns early, skipping base.Update.
            if (Vector2.Distance(this.waypoints[this.currentWaypoint], this.Position) < this.velocity)
            {
                this.Position = this.waypoints[this.currentWaypoint];

                // From the last waypoint the platform jumps straight to waypoint 0. On the next
                // update it is already within range there and heads for waypoint 1: 0→1→2, jump to
                // 0, 0→1 and so on.
                if (this.going && this.currentWaypoint == this.waypoints.Count - 1)
                {
                    this.currentWaypoint = 0;
                    this.Position = this.waypoints[0];
                }
                else if (!this.going && this.currentWaypoint == 0)
                {
                    this.going = true;
                    this.currentWaypoint++;
                }
                else
                {
                    if (this.going)
                    {
                        this.currentWaypoint++;
                    }
                    else
                    {
                        this.currentWaypoint--;
                    }
                }

                return;
            }
            else
            {
                Vector2 direction = this.waypoints[this.currentWaypoint] - this.Position;
                direction.Normalize();
                this.Position += direction * this.velocity;

                foreach (Object2D obj2D in Sandbox.Self.objList)
                {
                    if (obj2D is DynamicObject)
                    {
                        // Riders are dynamic objects whose downward point cast hits this platform
                        // and whose X velocity is exactly 0, so a rider walking sideways is not
                        // moved.
                        if ((obj2D as DynamicObject).PointCast(Object2D.Facing.DOWN, this) && (obj2D as DynamicObject).Velocity.X == 0)
                        {
                            obj2D.Position += this.Position - this.previousPosition;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject && (otherObject as DynamicObject).Velocity.Y > 1)
            {
                this.nudgeCounter = 8;
            }

            base.OnCollide(otherObject);
        }
    }
}

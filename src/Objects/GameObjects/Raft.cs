/*
 * A raft that starts moving once the hero stands on it, then travels right along a polyline of
 * waypoints taken from the object template, carrying anything standing on it. While moving, it
 * spawns a copy of itself roughly every 10 seconds' worth of updates. Each copy starts already
 * moving and cannot spawn copies until its source reaches the end and hands that role to its
 * newest copy. StarRaft resets a raft to the start of its path and kills its copies recursively,
 * while a raft barred from spawning kills itself there instead. Landings make the raft dip
 * briefly, and a reset makes it flash white for a few frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DumaCommon.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class Raft : DynamicObject
    {
        bool active;
        Queue<Vector2> waypoints;
        Vector2 nextWaypoint;
        Vector2 initialPosition;

        int nudgeCounter;

        bool noKill;
        bool finished;
        /// <summary>
        /// Set on clones. It blocks spawning and makes StarRaft kill the raft instead of resetting
        /// it.
        /// </summary>
        public bool DontSpawnTherRafts;

        List<Raft> clonedRafts = new List<Raft>();

        ObjectTemplate objTemplate;


        TimeSpan timeAlive;

        int _respawnTintCounter;

        public int SupressMovementTimer;

        public Raft(ObjectTemplate objTemplate, bool noKill, bool dontSpawnTherRafts) : base(Loader.LoadTexture("Objects/raft",Loader.ContentGroup.LEVEL))
        {
            this.DontSpawnTherRafts = dontSpawnTherRafts;
            this.objTemplate = objTemplate;
            // Origin at the left edge and vertical centre, matching the rectangle built in
            // CalculateCollisionBounds.
            setOrigin(0f, 0.5f);
            this.noKill = true;
            isSolid = true;
            collidesWithSolid = false;
            this.ApplyGravity = false;
            this.timeAlive = TimeSpan.FromSeconds(0);
            StarRaft(true);
        }

        public void StarRaft(bool initializing = false)
        {
            // The constructor passes initializing, so new clones can set themselves up despite
            // carrying the flag.
            if (this.DontSpawnTherRafts && !initializing)
            {
                this.kill = true;
                return;
            }
            KillClonedRafts();
            this.timeAlive = TimeSpan.FromSeconds(0);
            this.finished = false;
            waypoints = new Queue<Vector2>(objTemplate.Polyline);
            initialPosition = new Vector2(objTemplate.x, objTemplate.y);
            // Waypoints are template offsets from the template's own x and y, and the raft starts
            // on the first one.
            this.Position = waypoints.ElementAt(0) + initialPosition;
            nextWaypoint = waypoints.Dequeue() + initialPosition;
            // The queue is rebuilt in full, so activation in OnCollide dequeues the first point
            // again as the first target.
            waypoints = new Queue<Vector2>(objTemplate.Polyline);
            active = false;
            nudgeCounter = 0;
            Velocity = Vector2.Zero;
            // A value of 12 gives 11 tinted draws, because Draw decrements before it tests.
            _respawnTintCounter = 12;
        }

        public void KillClonedRafts()
        {
            foreach (var raft in clonedRafts)
            {
                raft.KillClonedRafts();
                raft.kill = true;
            }
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (finished)
            {
                this.Velocity = Vector2.Zero;
            }
            else if (active)
            {
                // Only X decides arrival, which works because the raft only ever moves right.
                if (Position.X > nextWaypoint.X)
                {
                    if (waypoints.Count > 0)
                    {
                        nextWaypoint = waypoints.Dequeue() + initialPosition;
                    }
                    else
                    {
                        if (!noKill)
                        {
                            this.kill = true;

                            if (!this.DontSpawnTherRafts)
                            {
                                var last = clonedRafts.Last();
                                last.DontSpawnTherRafts = false;
                            }

                        }
                        else
                        {
                            // Reaching the end passes the spawning role to the newest clone once,
                            // just before the raft is marked finished.
                            if (!this.DontSpawnTherRafts && this.finished == false && clonedRafts.Count > 0)
                            {
                                var last = clonedRafts.Last();
                                last.DontSpawnTherRafts = false;
                            }
                            finished = true;
                        }
                    }
                }

                // Called once per active Update, so clone timing counts updates rather than real
                // time.
                CreateCloneRafts();

                {
                    // Descends with gravity toward a lower waypoint; otherwise Y snaps straight to
                    // the waypoint, so the raft never rises gradually.
                    if (nextWaypoint.Y > Position.Y)
                    {
                        Velocity.Y += Physics.gravity.Y;

                    }
                    else
                    {
                        Velocity.Y = 0;
                        Position.Y = nextWaypoint.Y;

                    }
                }

                // Fresh clones wait 12 updates before moving, then move at 0.75 pixels per update.
                if (SupressMovementTimer > 0)
                {
                    SupressMovementTimer--;
                }
                else
                {
                    Velocity.X = 0.75f;
                }


                // Every dynamic object whose downward point cast hits the raft is moved by the
                // raft's movement this update, so riders travel with it.
                foreach (var o in Sandbox.Self.objList)
                {
                    if (o is DynamicObject && (o as DynamicObject).PointCast(DynamicObject.Facing.DOWN, this))
                    {
                        o.Position.X += (this.Position - this.previousPosition).X;
                        o.Position.Y += (this.Position - this.previousPosition).Y;
                    }
                }
            }

            if (nudgeCounter > 0)
            {
                nudgeCounter--;
                // The dip is nudgeCounter / 2 pixels with integer division, e.g. after a landing
                // sets 8, the first update gives 7 / 2 = 3 and it shrinks to 0.
                drawOffset = new Vector2(0, nudgeCounter / 2);
            }

        }

        private void CreateCloneRafts()
        {
            // Adds a fixed 16 ms per call instead of elapsed time, so passing 10 seconds takes 626
            // calls.
            this.timeAlive = timeAlive.Add(TimeSpan.FromMilliseconds(16));

            if (this.timeAlive.TotalMilliseconds > (10 * 1000) && !this.DontSpawnTherRafts)
            {
                this.timeAlive = TimeSpan.FromSeconds(0);
                Raft raftClone = new Raft(this.objTemplate, true, true);
                // The clone starts moving at once and never spawns copies unless the role is
                // handed to it.
                raftClone.active = true;
                raftClone.SupressMovementTimer = 12;
                Sandbox.Self.AddObject(raftClone);
                clonedRafts.Add(raftClone);
            }
        }

        public override void CalculateCollisionBounds()
        {
            var nudge = nudgeCounter / 2;
            // The collision box shifts down with the dip, so riders sink along with the drawn
            // sprite.
            collisionBounds = new Rectangle(Position.intX(),nudge + Position.intY() - texture.Height/2,texture.Width,texture.Height);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is DynamicObject)
            {
                if ((otherObject as DynamicObject).Velocity.Y > 1)
                {
                    // A landing faster than 1 starts an 8-update dip.
                    this.nudgeCounter = 8;
                }
            }
            // Only the hero standing on top of an idle raft starts it moving.
            if (otherObject is Hero && (otherObject as Hero).PointCast(Facing.DOWN, this) && !active)
            {
                active = true;
                nextWaypoint = waypoints.Dequeue() + initialPosition;
            }

            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (_respawnTintCounter > 0)
                _respawnTintCounter -= 1;

            if (_respawnTintCounter > 0)
            {
                // Draws the texture through the tint shader with white, so the raft flashes after
                // a reset.
                Engine.Core.ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                RenderTarget2D tinted = HeroGame.Self.ExtraBatch.ApplyShader(this.texture, this.texture.Bounds, this.texture.Bounds, Color.White, Engine.Core.ShaderManager.tintEffect);
                spriteBatch.Draw(tinted, new Vector2((int)Position.X + this.drawOffset.intX(), (int)Position.Y + this.drawOffset.intY()), this.sourceRectangle, this.color * this.alpha, this._rotation, this.Origin, this._scale, this.effect, this.depth);
            }
            else
                base.Draw(spriteBatch);
        }
    }
}

/*
 * Moves a solid, semi-solid platform back and forth between minCoord and maxCoord, along X when
 * horizontal and along Y otherwise, by velocity per update. It waits 40 updates at each end before
 * reversing. Each update it also shifts dynamic objects resting on it by its own displacement.
 * Objects landing hard on it make the drawn sprite dip briefly. The texture is chosen by the
 * current stage number.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    class FloatingPlatform : Object2D
    {
        bool horizontal;
        int minCoord, maxCoord;
        float velocity;

        /// <summary>
        /// When going is true the platform moves toward maxCoord; when false it moves toward
        /// minCoord.
        /// </summary>
        bool going = false;
        int nudgeCounter;
        int counterParado;
        /// <summary>
        /// counterParado counts down the end-of-travel pause, and nudgeCounter counts down the
        /// landing dip.
        /// </summary>
        public FloatingPlatform(bool horizontal, int minCoord, int maxCoord, float velocity) : base(Loader.LoadTexture("Objects/plat" + Sandbox.Self.currentStage.ToString(), Loader.ContentGroup.LEVEL))
        {
            this.horizontal = horizontal;
            this.minCoord = minCoord;
            this.maxCoord = maxCoord;
            this.velocity = velocity;
            ScaleX = 1;
            setOrigin(0, 0);
            isSolid = true;
            isSemiSolid = true;
            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {

            if (nudgeCounter > 0)
            {
                nudgeCounter--;
                // Integer division shapes the dip: after a nudge of 8 the offsets run 3, 3, 2, 2,
                // 1, 1, 0, 0. Only drawOffset changes, so collision is not affected.
                drawOffset = new Vector2(0, nudgeCounter / 2);
            }

            if(counterParado > 0)
            {
                counterParado--;
            }
            else if(horizontal)
            {
                if (going) {
                    // The limit is checked before stepping, so the platform can pass maxCoord by
                    // up to one velocity step before it reverses.
                    if(this.Position.X < maxCoord)
                    {
                        Position.X += velocity;
                    }
                    else
                    {
                        going = false;
                        counterParado = 40;
                    }
                }
                else
                {
                    if(Position.X > minCoord)
                    {
                        Position.X -= velocity;
                    }
                    else
                    {
                        going = true;
                        counterParado = 40;
                    }
                }

            }
            else
            {
                if (going)
                {
                    if (Position.Y < maxCoord)
                    {
                        Position.Y += velocity;
                    }
                    else
                    {
                        going = false;
                        counterParado = 40;
                    }
                }
                else
                {
                    if (Position.Y > minCoord)
                    {
                        Position.Y -= velocity;
                    }
                    else
                    {
                        going = true;
                        counterParado = 40;
                    }
                }
            }

            // Riders are found with a downward point cast onto this platform. A rider is moved
            // only while its horizontal velocity is zero, so an object walking on the platform is
            // not carried.
            foreach (Object2D o in Sandbox.Self.objList)
            {
                if (o is DynamicObject && (o as DynamicObject).PointCast(Facing.DOWN, this) && (o as DynamicObject).Velocity.X == 0.0f)
                {
                    o.Position += this.Position - previousPosition;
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
            // Only a landing with downward speed over 1.0 triggers the dip.
            if(otherObject is DynamicObject && (otherObject as DynamicObject).Velocity.Y > 1.0f)
            {
                nudgeCounter = 8;
            }
            base.OnCollide(otherObject);
        }
    }
}

/*
 * A slide along a polyline from the template, shifted by the given position. A DynamicObject that
 * lands on the line, or reaches it falling from above, is lifted onto it. Its fall speed is capped
 * at 3 and it is pushed sideways by 4 pixels per update in the slide's direction. The hero is put
 * into the slide state and given that horizontal velocity, while other objects are moved directly
 * and enemies are also marked as on ground. A hard landing on screen plays a splash sound and
 * sprays 20 particles. Collision uses the bounding rectangle of the points.
 */
using DumaCommon.Engine.Tilemap;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class WaterSlide : Object2D
    {
        List<Vector2> points;

        Rectangle bounds;

        float velocity;

        public WaterSlide(ObjectTemplate template, Vector2 position, bool downRight) : base(null)
        {
            this.points = template.Polyline;
            this.Position = position;
            this.points.Offset(position);
            // downRight decides the sign of the push: +4 moves right, -4 moves left.
            this.velocity = downRight ? 4f : -4f;

            collidesWithSolid = false;

            this.spriteLayer = 4;

            int minX, minY;
            // Bounds come from the minimum and maximum integer point coordinates, and the
            // rectangle is stored at the end of the constructor.
            minX = minY = int.MaxValue;
            int maxX, maxY;
            maxX = maxY = int.MinValue;

            foreach(var p  in points)
            {
                if(minX > p.intX())
                {
                    minX = p.intX();
                }
                if(minY > p.intY())
                {
                    minY = p.intY();
                }
                if(maxX < p.intX())
                {
                    maxX = p.intX();
                }
                if (maxY < p.intY())
                {
                    maxY = p.intY();
                }
            }

            SoundManager.CreateSound("Caindo no toboga", "Content/Sound/Level 2/Caindo no toboga.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            this.ignoreCollisionWith.Add(typeof(WaterSlide));

            this.bounds = new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            if(otherObject is Enemy)
            {
                (otherObject as Enemy).OverrideOnGround = true;
            }

            if(otherObject is DynamicObject)
            {

                // Only objects that are not moving upward are handled, so rising objects pass
                // through.
                if ((otherObject as DynamicObject).Velocity.Y >= 0)
                    if (otherObject.collisionBounds.Contains(GetPoint(otherObject.collisionBounds.Center.X)))
                    {
                        // A centre already below the line means the object is under the slide, so
                        // it is left alone.
                        if(otherObject.collisionBounds.Center.Y > GetPoint(otherObject.collisionBounds.Center.X).Y)
                        {
                            return;
                        }
                        // Lifts the object so its bottom sits exactly on the line at its centre X.
                        otherObject.Position.Y -= (otherObject.collisionBounds.Bottom - GetPoint(otherObject.collisionBounds.Center.X).Y);

                        // The splash needs a fall faster than 3.5 and an on-screen object, but any
                        // fall faster than 3 is capped at 3.
                        if ((otherObject as DynamicObject).Velocity.Y > 3)
                        {
                            if(otherObject.onScreen && ((DynamicObject)otherObject).Velocity.Y > 3.5f)
                            {
                                SoundManager.PlaySceneSoundFX("Caindo no toboga", false);
                                gerenateParticles(otherObject);
                            }
                            (otherObject as DynamicObject).Velocity.Y = 3;
                        }

                        if(otherObject is Hero)
                        {
                            // Avoids re-entering the slide state every frame and leaves a hero
                            // with no HP in its current state.
                            if ((otherObject as Hero).currentHP > 0 && (otherObject as Hero).currentState.name != "slide")
                            {
                                (otherObject as Hero).ChangeState("slide", false);
                            }
                            (otherObject as Hero).sliding = true;
                            (otherObject as Hero).Velocity.X = velocity;
                        }
                        else
                        {
                            (otherObject as DynamicObject).Position.X += velocity;
                        }

                    }
            }
        }

        public void gerenateParticles(Object2D otherObject)
        {
            

            // Spreads 20 particles across the object's width, 10 pixels above its bottom, thrown
            // up at random speeds. Each particle's X acceleration opposes its X speed, slowing it
            // sideways.
            for(int _z = 0; _z < 20; _z++)
            {
                float Xspeed = RNG.NextFloat(-2f, 2f);
                var spPos = new Vector2(RNG.NextInt(otherObject.collisionBounds.Left, otherObject.collisionBounds.Right), otherObject.collisionBounds.Bottom - 10);
                var spriteParticle = new AnimatedParticle(Loader.LoadTexture("Particles/spriticula", Loader.ContentGroup.LEVEL), spPos, 2, 8, Core.Animation.LoopType.FixedLastFrame)
                {
                    alpha = 1f,
                    alphaDecay = 0.05f,
                    velocity = new Vector2(Xspeed, RNG.NextFloat(-1.8f, -1f)),
                    acceleration = new Vector2(-(Xspeed * 0.04f), 0.1f)
                };
                Scenes.Sandbox.Self.particleLayers[3].AddSimpleParticle(spriteParticle);
            }
        }

        /// <summary>
        /// Linear interpolation on the first segment whose X range holds x, where a segment matches
        /// only when x lies between its first and second point's X. For example, p1 = (0,0), p2 =
        /// (100,50) and x = 40 give Y = 20. If no segment matches, Y stays 0.
        /// </summary>
        private Point GetPoint(float x)
        {
            Vector2 res = Vector2.Zero;
            res.X = x;

            for(int i = 0; i < points.Count - 1; i++)
            {
                if(x >= points[i].X && x <= points[i+1].X)
                {
                    var p1 = points[i];
                    var p2 = points[i + 1];
                    
                    res.Y = (((p2.Y - p1.Y) * (x - p1.X)) / (p2.X - p1.X)) + p1.Y;
                    break;
                }
            }
            return res.ToPoint();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < points.Count-1; i++)
            {
            }
        }
    }
}

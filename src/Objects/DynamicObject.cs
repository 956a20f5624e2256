/*
 * Gives a sprite object simple platformer physics: each Update adds gravity (weaker in water),
 * applies water drag, moves Position by Velocity and then runs the base update, and PostUpdate
 * zeroes downward speed after a collision below. Ground, ceiling, wall and stairs state are
 * computed on each read by probing a few pixels just outside collisionBounds through Sandbox.Self.
 * OnWater and OverrideOnGround are cleared at the end of every Update, so code that sets them must
 * set them again each frame. The PointCast overloads test the same kind of probe points against
 * another object's or a tile's bounds.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    public class DynamicObject : Object2D
    {
        public Vector2 Velocity = Vector2.Zero;
        protected float MaximumWaterVerticalVelocity = 2.2f;
        protected float MaximumVerticalVelocity = 12f;
        public float gravityMultiplier = 1.0f;
        /// <summary>
        /// Multiplies both axes of the velocity on each in-water Update; at 0.98 a velocity of (3,
        /// 2) becomes (2.94, 1.96) after one frame.
        /// </summary>
        public float WaterDragCoefficient = 0.98f;
        /// <summary>
        /// Fall-speed cap used by Update: 2.2 while OnWater, otherwise 12.
        /// </summary>
        private float maxVerticalVelocity
        {
            get
            {
                if (OnWater)
                {
                    return this.MaximumWaterVerticalVelocity;
                }
                return this.MaximumVerticalVelocity;
            }
        }

        /// <summary>
        /// Combined with gravityMultiplier, this scales Physics.gravity in Update, so a multiplier
        /// of 2 in water gives half of normal gravity.
        /// </summary>
        public float OnWaterGravityModifier
        {
            get
            {
                if (this.OnWater)
                    return 0.25f;
                return 1f;
            }
        }

        /// <summary>
        /// While set, OnGround reports true without any probing.
        /// </summary>
        public bool OverrideOnGround = false;
        public bool OnWater = false;
        public bool ApplyGravity = true;
        public bool IsCrushable = false;
        public bool FistrTimeGambiarra = false;


        public DynamicObject(Texture2D texture)
            : base(texture)
        {
            
        }

        /// <summary>
        /// Last value OnGround computed, kept only to detect the false-to-true change that fires
        /// OnHitGround.
        /// </summary>
        private bool _onGround = false;
        /// <summary>
        /// Reading this property has side effects: it updates _onGround and may call OnHitGround,
        /// so every read counts as a sample; the override returns early and leaves _onGround
        /// unchanged.
        /// </summary>
        public bool OnGround
        {
            get
            {
                if (OverrideOnGround)
                {
                    return true;
                }

                bool result = false;
                // Only a still or falling object can be on ground; while rising, the result stays
                // false. The probes are a collision below, or tile hits 2 pixels under the bottom
                // edge at the left and right corners (inset 1) and at Position's x.
                if (Velocity.Y >= 0)
                {
                    result = (collided[Facing.DOWN] || Sandbox.Self.PointCast(new Point(this.collisionBounds.Left + 1, this.collisionBounds.Bottom + 2)) || Sandbox.Self.PointCast(new Point(this.collisionBounds.Right - 1, this.collisionBounds.Bottom + 2)) || Sandbox.Self.PointCast(new Point(Position.intX(), this.collisionBounds.Bottom + 2)));
                }

                // At slow falling speeds, as tested by the Between extension, a further check runs
                // on points 1 pixel inside the bottom edge.
                if (Velocity.Y.Between(0f, 2.5f) && result)
                {
                    bool l = false;
                    bool r = false;
                    bool c = false;
                    // The && chain short-circuits: a later cast runs only when the earlier one
                    // returned false, so its out flag stays false otherwise, and detachedTile is
                    // true only if none of the three inner points hit.
                    bool detachedTile = !Sandbox.Self.PointCast(new Point(this.collisionBounds.Left + 1, this.collisionBounds.Bottom - 1), out l) &&
                        !Sandbox.Self.PointCast(new Point(this.collisionBounds.Right - 1, this.collisionBounds.Bottom - 1), out r) &&
                        !Sandbox.Self.PointCast(new Point(Position.intX(), this.collisionBounds.Bottom - 1), out c);


                    // When no out flag was set, the ground result survives only if the inner
                    // points are clear; for example, a hit below the feet plus a hit at the left
                    // inner point with no flags set yields false.
                    if (!(l || r || c))
                    {
                        result = result && detachedTile;
                    }
                }


                // OnHitGround runs once per landing, on the first read that turns true after a
                // false one.
                if (!_onGround && result)
                {
                    OnHitGround();
                }

                _onGround = result;
                return result;
            }
        }

        /// <summary>
        /// Like OnGround, but uses solid-tile casts, skips the velocity and inner-point checks, and
        /// has no side effects.
        /// </summary>
        public bool onSolidGround
        {
            get
            {
                bool result = this.collided[Facing.DOWN] ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Left + 1, this.collisionBounds.Bottom + 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right - 1, this.collisionBounds.Bottom + 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(Position.intX(), this.collisionBounds.Bottom + 2), false);
                return result;
            }
        }

        /// <summary>
        /// Probes 2 pixels above the top edge at both corners (inset 2) and at Position's x.
        /// </summary>
        public bool hitCeiling
        {
            get
            {
                bool result = Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Left + 2, this.collisionBounds.Top - 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right - 2, this.collisionBounds.Top - 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(Position.intX(), this.collisionBounds.Top - 2), false);
                return result;
            }
        }

        /// <summary>
        /// Side probes sit 1 pixel outside the edge at top+2, at the vertical center and at
        /// bottom-2; hitLeftSolid mirrors this on the left edge.
        /// </summary>
        public bool hitRightSolid
        {
            get
            {
                bool result = Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right + 1, this.collisionBounds.Top + 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right + 1, this.collisionBounds.Center.Y), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Right + 1, this.collisionBounds.Bottom - 2), false);
                return result;
            }
        }

        public bool hitLeftSolid
        {
            get
            {
                bool result = Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Left - 1, this.collisionBounds.Top + 2), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Left - 1, this.collisionBounds.Center.Y), false) ||
                    Sandbox.Self.PointCastSolid(new Point(this.collisionBounds.Left - 1, this.collisionBounds.Bottom - 2), false);
                return result;
            }
        }

        /// <summary>
        /// Checks three points 2 pixels above the bottom edge: the center and 3 pixels to either
        /// side of it.
        /// </summary>
        public bool onStairs
        {
            get
            {
                bool result = Sandbox.Self.PointCastStairs(new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom - 2)) ||
                    Sandbox.Self.PointCastStairs(new Point(this.collisionBounds.Center.X - 3, this.collisionBounds.Bottom - 2)) ||
                    Sandbox.Self.PointCastStairs(new Point(this.collisionBounds.Center.X + 3, this.collisionBounds.Bottom - 2));
                return result;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (ApplyGravity)
            {
                // The cap is applied before gravity is added, so the speed used for this frame's
                // move can exceed the cap by one gravity step until the next Update clamps it.
                if (Velocity.Y > maxVerticalVelocity)
                    Velocity.Y = maxVerticalVelocity;
                Velocity += Physics.gravity * (this.gravityMultiplier * OnWaterGravityModifier);
            }

            if (OnWater)
            {
                Velocity *= WaterDragCoefficient;
            }
            
            // Position moves before base.Update, so the base update runs on the moved position.
            Position += Velocity;
            base.Update(gameTime);
            OverrideOnGround = false;
            OnWater = false;
        }

        public override void OnCollide(Tile tile)
        {
        }

        /// <summary>
        /// Only downward speed is cleared, so an upward velocity survives even while
        /// collided[Facing.DOWN] is set.
        /// </summary>
        public override void PostUpdate()
        {
            if (ApplyGravity && collided[Facing.DOWN] && Velocity.Y > 0f)
            {
                Velocity.Y = 0f;
            }
            base.PostUpdate();
        }

        /// <summary>
        /// Tests three probe points 2 pixels outside this object's chosen edge against obj's
        /// collisionBounds: for LEFT and RIGHT at top+2, center and bottom-2; for UP and DOWN at
        /// left+2, right-2 and center. XNA's Rectangle.Contains counts Left and Top as inside but
        /// Right and Bottom as outside.
        /// </summary>
        public bool PointCast(Facing direction, Object2D obj)
        {
            bool result = false;
            switch (direction)
            {
                case Facing.LEFT:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Top + 2) ||
                    obj.collisionBounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y) ||
                    obj.collisionBounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Bottom - 2);
                    break;

                case Facing.UP:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left + 2, this.collisionBounds.Top - 2) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right - 2, this.collisionBounds.Top - 2) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Top - 2);
                    break;

                case Facing.RIGHT:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Top + 2) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Bottom - 2);
                    break;

                case Facing.DOWN:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left + 2, this.collisionBounds.Bottom + 2) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right - 2, this.collisionBounds.Bottom + 2) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Bottom + 2);
                    break;

            }
            return result;
        }

        /// <summary>
        /// In this general form, hOffset is the outward distance for LEFT and RIGHT and the corner
        /// inset for UP and DOWN, and vOffset is the reverse; PointCast(Facing.RIGHT, obj, 2, 2)
        /// gives the same result as the fixed overload.
        /// </summary>
        public bool PointCast(Facing direction, Object2D obj, int hOffset, int vOffset)
        {
            bool result = false;
            switch (direction)
            {
                case Facing.LEFT:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left - hOffset, this.collisionBounds.Top + vOffset) ||
                    obj.collisionBounds.Contains(this.collisionBounds.Left - hOffset, this.collisionBounds.Center.Y) ||
                    obj.collisionBounds.Contains(this.collisionBounds.Left - hOffset, this.collisionBounds.Bottom - vOffset);
                    break;

                case Facing.UP:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left + hOffset, this.collisionBounds.Top - vOffset) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right - hOffset, this.collisionBounds.Top - vOffset) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Top - vOffset);
                    break;

                case Facing.RIGHT:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Right + hOffset, this.collisionBounds.Top + vOffset) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right + hOffset, this.collisionBounds.Center.Y) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right + hOffset, this.collisionBounds.Bottom - vOffset);
                    break;

                case Facing.DOWN:
                    result = obj.collisionBounds.Contains(this.collisionBounds.Left + hOffset, this.collisionBounds.Bottom + vOffset) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Right - hOffset, this.collisionBounds.Bottom + vOffset) ||
                        obj.collisionBounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Bottom + vOffset);
                    break;

            }
            return result;
        }

        /// <summary>
        /// Uses the same probes against a tile's bounds, except that LEFT and RIGHT inset 3 pixels
        /// from the corners instead of 2.
        /// </summary>
        public bool PointCast(Facing direction, Tile tile)
        {
            bool result = false;
            switch (direction)
            {
                case Facing.LEFT:
                    result = tile.bounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Top + 3) ||
                    tile.bounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y) ||
                    tile.bounds.Contains(this.collisionBounds.Left - 2, this.collisionBounds.Bottom - 3);
                    break;

                case Facing.UP:
                    result = tile.bounds.Contains(this.collisionBounds.Left + 2, this.collisionBounds.Top - 2) ||
                        tile.bounds.Contains(this.collisionBounds.Right - 2, this.collisionBounds.Top - 2) ||
                        tile.bounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Top - 2);
                    break;

                case Facing.RIGHT:
                    result = tile.bounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Top + 3) ||
                        tile.bounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y) ||
                        tile.bounds.Contains(this.collisionBounds.Right + 2, this.collisionBounds.Bottom - 3);
                    break;

                case Facing.DOWN:
                    result = tile.bounds.Contains(this.collisionBounds.Left + 2, this.collisionBounds.Bottom + 2) ||
                        tile.bounds.Contains(this.collisionBounds.Right - 2, this.collisionBounds.Bottom + 2) ||
                        tile.bounds.Contains(this.collisionBounds.Center.X, this.collisionBounds.Bottom + 2);
                    break;

            }
            return result;
        }

        /// <summary>
        /// Hook called from the OnGround getter when ground contact begins; it does nothing here.
        /// </summary>
        public virtual void OnHitGround()
        { }
    }
}

/*
 * Simulates one pan of a balance scale linked by name to a second pan. Each update it totals the
 * weight resting on it and compares that with the other pan's total: it accelerates down when
 * heavier, up when lighter, and slows to rest when equal. Riders are collected in OnCollide and
 * dropped from the list once they no longer stand on the platform, and each movement is passed on
 * to them so they ride along. Initialize must run before Update because it resolves the other pan,
 * and movement is clamped to a band around the start position.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class ScalePlat : Object2D, IShadowCaster
    {
        public Rectangle area;
        public int weight;
        ScalePlat otherPlat;
        string otherPlatName;
        int dropSpeed = 0;
        /// <summary>
        /// Limits for Position.Y: with a 64-high texture starting at Y 200, maxY is 232 and minY is
        /// 200 - 32 + 16 = 184.
        /// </summary>
        int minY, maxY;
        Texture2D weightTexture;
        bool weighted;

        private List<DynamicObject> objs = new List<DynamicObject>();

        Penumbra.Hull hull;

        public ScalePlat(bool weighted, string otherPlat, Vector2 position)
            : base(Loader.LoadTexture("Objects/pyr_scale_plat", Loader.ContentGroup.LEVEL))
        {
            this.weighted = weighted;

            if (weighted)
            {
                weightTexture = Loader.LoadTexture("Objects/pyr_scale_weight", Loader.ContentGroup.LEVEL);
            }

            otherPlatName = otherPlat;

            collidesWithSolid = false;
            isSemiSolid = true;
            Position = position;

            maxY = position.intY() + texture.Height / 2;
            minY = position.intY() - texture.Height / 2 + 16;

            setOrigin(0, 0);

            spriteLayer = 1;
        }

        public override void Initialize()
        {
            otherPlat = Scenes.Sandbox.Self.GetObjectByName<ScalePlat>(otherPlatName);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            // Only dynamic objects that collide with solids are tracked, and each only once.
            if (!objs.Contains(otherObject) && otherObject is DynamicObject && otherObject.collidesWithSolid)
                objs.Add((DynamicObject)otherObject);
        }

        public override void Update(GameTime gameTime)
        {
            // The weighted flag adds one unit of built-in weight before riders are counted.
            weight = weighted ? 1 : 0;
            area = collisionBounds;

            for (int i = 0; i < objs.Count; i++)
            {
                DynamicObject obj = objs[i];

                int objWeight = 1;
                bool isPushable = false;

                if (obj is PushableBox)
                {
                    objWeight = ((PushableBox)obj).GetWeight();
                    isPushable = true;
                }
                else if (obj is Coin || obj is HealthDrop)
                {
                    objWeight = 0;
                }

                // A rider counts only while a downward point cast hits this platform and it is not
                // killed; otherwise it is removed and i is stepped back so the next entry is not
                // skipped.
                if (obj.PointCast(Object2D.Facing.DOWN, this) && !obj.kill)
                {
                    weight += objWeight;

                    if (isPushable)
                    {
                        // Adds the opposite of gravity to the box's vertical velocity while it
                        // rests here.
                        obj.Velocity.Y += -Physics.gravity.Y;
                    }
                }
                else
                {
                    objs.Remove(obj);
                    i--;
                }
            }

            // otherPlat.weight is whatever the other pan computed in its latest Update, which may
            // be this update or the previous one depending on update order.
            if (otherPlat.weight > weight)
            {
                if (dropSpeed > -100)
                {
                    dropSpeed--;
                }
            }
            else if (weight > otherPlat.weight)
            {
                if (dropSpeed < 100)
                {
                    dropSpeed++;
                }
            }
            else
            {
                if (dropSpeed > 0)
                {
                    dropSpeed--;
                }
                if (dropSpeed < 0)
                {
                    dropSpeed++;
                }
            }

            float oldPos = Position.Y;
            // dropSpeed runs from -100 to 100 in hundredths, so the pan moves at most 1 unit per
            // update and needs 100 updates to reach full speed. The clamp stops the pan but not
            // dropSpeed, so speed keeps building while the pan is pinned.
            Position.Y += dropSpeed * 0.01f;
            Position.Y = MathHelper.Clamp(Position.Y, minY, maxY);
            float deltaPos = Position.Y - oldPos;
            
            // Riders are shifted by the clamped change so they stay on the surface; boxes are
            // moved through MoveCollidingObjectsVertically instead of directly.
            if (deltaPos != 0)
            {
                for(int i = 0; i < objs.Count; i++)
                {
                    if (objs[i] is PushableBox)
                    {
                        ((PushableBox)objs[i]).MoveCollidingObjectsVertically(deltaPos);
                    }
                    else
                    {
                        objs[i].Position.Y += deltaPos;
                    }
                }
                
            }

            UpdateShadowCaster();
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // Only the top 16 units of the texture are collidable.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), texture.Width, 16);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            if (weighted)
            {
                spriteBatch.Draw(weightTexture, new Vector2(Position.intX(), Position.intY() - ObjectFramework.TILESIZE * 2), Color.White);
            }
        }

        public Penumbra.Hull GetShadowHull()
        {
            hull = Penumbra.Hull.CreateRectangle(new Vector2(collisionBounds.Width, collisionBounds.Height));
            // The hull sits at the texture's vertical middle, while its size comes from the
            // 16-unit collision strip.
            hull.Position = new Vector2(collisionBounds.Center.X, Position.Y + texture.Height / 2);
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);

            return hull;
        }

        public void UpdateShadowCaster()
        {
            if (!Scenes.Sandbox.Self.EnableLighting)
                return;

            hull.Position = new Vector2(collisionBounds.Center.X, Position.Y + texture.Height / 2);
            hull.Scale = new Vector2(collisionBounds.Width, collisionBounds.Height);
        }
    }
}

/*
 * Moves a damaging object by a fixed velocity each update and removes it once it has travelled too
 * far or hit something. Update advances Position and sums the distance covered. The collision
 * callbacks decide whether to hurt an enemy or the hero, and whether to call Detonate, which
 * subclasses can override. Types in ignoredTypes, and their subclasses, pass through without
 * effect.
 */
using System;
using System.Collections.Generic;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Projectiles
{
    internal class Projectile : Object2D
    {
        /// <summary>
        /// Distance in world units, summed from velocity lengths, after which Update marks the
        /// projectile for removal.
        /// </summary>
        protected float maxTravelDistance = 1280;
        protected int agi;
        public Vector2 velocity;
        public Point size;
        public bool explodeOnHeroCollision;
        public bool explodeOnCollide = true;
        public bool active = true;
        public Point offset = Point.Zero;
        /// <summary>
        /// OnCollide checks these by exact type and by subclass, while OnCollideHero checks only
        /// for Hero itself.
        /// </summary>
        public List<Type> ignoredTypes = new List<Type>();
        private float travelDistance;

        public Projectile(Vector2 velocity, int damage, Texture2D texture, Point size)
            : base(texture)
        {
            this.velocity = velocity;
            agi = damage;
            this.size = size;
            ignoredTypes.Add(typeof (Projectile));
            ignoredTypes.Add(typeof (CameraArea));
            ignoredTypes.Add(typeof (EventTrigger));
            ignoredTypes.Add(typeof(CustomMarker));
            explodeOnHeroCollision = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Position += velocity;
            // Example: a velocity of (3,4) adds 5 per update, so the strict comparison first
            // passes on the 257th update, at 1285.
            travelDistance += velocity.Length();
            if (travelDistance > maxTravelDistance)
                kill = true;
        }

        public override void OnCollide(Tile tile)
        {
            base.OnCollide(tile);
            if (explodeOnCollide)
                Detonate();
        }

        public override void OnCollide(Object2D otherObject)
        {
            Type tipo = otherObject.GetType();
            if (ignoredTypes.Contains(tipo))
                return;
            foreach (Type ignoredType in ignoredTypes)
                if (tipo.IsSubclassOf(ignoredType))
                    return;
            if (otherObject is Enemy)
                (otherObject as Enemy).Hurt(agi, collisionBounds, 0);
            // Enemies are hurt first and then detonate the projectile, as any solid object does;
            // the hero is not hurt here, only in OnCollideHero.
            if (otherObject.isSolid || otherObject is Enemy)
                Detonate();
            if (otherObject is Hero)
                if (!(otherObject as Hero).ethereal && explodeOnHeroCollision)
                    Detonate();
        }

        public virtual void OnCollideHero(Hero hero)
        {
            if (!active || ignoredTypes.Contains(typeof(Hero))) return;
            hero.Hurt(agi, collisionBounds);
            if (explodeOnHeroCollision)
                Detonate();
        }

        public virtual void OnCollideShield(Hero hero)
        {
            if (!active) return;
            Detonate();
        }

        public override void CalculateCollisionBounds()
        {
            // Integer division centres the box: a size of 16x8 at Position (100,50) with zero
            // offset gives a rectangle starting at (92,46).
            collisionBounds = new Rectangle((int) (offset.X + Position.X - size.X/2),
                (int) (offset.Y + Position.Y - size.Y/2), size.X, size.Y);
        }

        public virtual void Detonate()
        {
            // Only flags removal; overrides can add effects on top.
            kill = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
                spriteBatch.DrawRectangle(collisionBounds, Color.DeepSkyBlue);
            base.Draw(spriteBatch);
        }
    }
}

/*
 * Provides a sprite particle that moves by fixed steps on each Update call rather than by elapsed
 * time. Update adds acceleration to velocity, can clamp it, moves the position and applies the
 * per-call changes to alpha, angle and scale. IsKill reports the particle dead once alpha reaches
 * zero. Draw fades the colour by alpha.
 */
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Engine.Core.Particles
{
    public class Particle
    {
        // indices of Sandbox.particleLayers, in drawing order
        public enum Layers
        {
            Background = 0,
            /// <summary>
            /// Value 1 has no name here; the numbers are layer indices, not a dense list.
            /// </summary>
            CharBody = 2,
            FgEffects = 3,
            FgLight = 4
        }

        public Texture2D texture;
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;
        public Vector2 origin;
        public float alpha;
        /// <summary>
        /// Subtracted on each Update; left at its zero default, alpha never falls and IsKill never
        /// fires on its own.
        /// </summary>
        public float alphaDecay;
        public float scale;
        public float scaleVariation;
        public Vector2 minSpeed;
        public Vector2 maxSpeed;
        public bool clampSpeed;
        public float angle;
        /// <summary>
        /// Added to angle on each Update, in radians per call.
        /// </summary>
        public float rotation;
        public Color color;
        public Rectangle sourceRectangle;
        /// <summary>
        /// ParticleManager uses this flag to decide whether to remove a matching light on removal.
        /// </summary>
        public bool iluminated;
        public SpriteEffects spriteEffect;
        public Particle(Texture2D texture, Vector2 position)
        {
            acceleration = Vector2.Zero;
            this.position = position;
            this.texture = texture;
            scale = 1;
            alpha = 1;
            color = Color.White;
            if (texture != null) 
            { 
            sourceRectangle=texture.Bounds;
            // Integer division centres the origin, so a 15-pixel-wide texture gets origin X 7.
            origin=new Vector2(texture.Bounds.Width / 2, texture.Bounds.Height / 2);
            }
            else
            {
                sourceRectangle = Rectangle.Empty;
                origin = Vector2.Zero;
            }
        }

        public void ChangeSourceRect(Rectangle source)
        {
            sourceRectangle = source;
            origin = new Vector2(source.Width /2, source.Height/2);
        }

        public virtual void Update()
        {
            velocity += acceleration;
            if (clampSpeed)
            {
                // Vector2.Clamp works per axis, so both minSpeed and maxSpeed must be set; with
                // their zero defaults velocity is pinned to zero.
                velocity = Vector2.Clamp(velocity, minSpeed, maxSpeed);
            }
            position += velocity;
            alpha -= alphaDecay;
            angle += rotation;
            scale += scaleVariation;
        }

        public virtual bool IsKill()
        {
            return alpha <= 0;
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Multiplying colour by alpha fades the whole tint; alpha below 0 is already past
            // IsKill.
            spriteBatch.Draw(texture, position, sourceRectangle, color * alpha, angle, origin, scale, spriteEffect, 0);
        }
    }
}

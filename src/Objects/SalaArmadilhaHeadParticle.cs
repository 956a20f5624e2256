/*
 * A spinning piece of debris loaded by name from the boss's particle folder. It is launched with a
 * random velocity and spin and pulled by half gravity each update. Every tile it touches fades it
 * by 0.3, and solid or semi-solid tiles also bounce it with random damping. The update that finds
 * alpha at or below zero marks it for removal.
 */
using MelneTia.Engine.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects
{
    class SalaArmadilhaHeadParticle : DynamicObject
    {
        private bool ded;
        private float rotationVelocity;

        public SalaArmadilhaHeadParticle(Vector2 position, string partName)
             : base(null)
        {
            texture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/salaarmadilha/particles/"+ partName, Loader.ContentGroup.LEVEL);
            CalculateSource();

            this.Position = position;
            // X speed is random in ±4.3 and Y in -4.5 to -1, always negative, so each piece starts
            // moving up in screen coordinates.
            this.Velocity = new Vector2(RNG.NextFloat(-4.3f, 4.3f), RNG.NextFloat(-4.5f, -1f));
            position += 2 * Velocity;


            // Per-update change to Rotation, up to 15 either way.
            rotationVelocity = RNG.NextFloat(-15, 15);
           

            spriteLayer = 3;

            setOrigin(0.5f, 0.5f);

            collidesWithSolid = true;

            lowPriority = false;
        }

        public override void CalculateCollisionBounds()
        {
            // Centered on Position to match the 0.5, 0.5 origin set in the constructor, and sized
            // to the whole texture.
            collisionBounds = new Rectangle(Position.intX() - texture.Width / 2, Position.intY() - texture.Height / 2, texture.Width, texture.Height);
        }

        public override void Update(GameTime gameTime)
        {
            // Applies half of Physics.gravity.Y to the vertical velocity every update, with no
            // scaling by elapsed time.
            Velocity.Y -= Physics.gravity.Y / 2;

            Rotation += rotationVelocity;

            if (alpha <= 0f)
            {
                kill = true;
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Tile tile)
        {
            base.OnCollide(tile);

            // Every tile contact costs 0.3 alpha, so if alpha starts at 1, the piece is removed
            // after its fourth contact (0.7, 0.4, 0.1, -0.2).
            alpha -= .3f;

            if(tile.solid || tile.semiSolid)
            {
                Velocity.X *= RNG.NextFloat(-0.5f, 0.8f);
                // Multiplying Y by -0.4 to -0.65 always reverses and damps it. The X factor of
                // -0.5 to 0.8 can either reverse or keep the horizontal direction.
                Velocity.Y *= RNG.NextFloat(-0.4f, -0.65f);
            
                rotationVelocity *= RNG.NextFloat(-1.1f, 1.1f);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is WaterArea)
            {
                ded = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
            }
        }
    }

}

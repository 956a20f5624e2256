/*
 * A sarcophagus that starts falling once the hero comes within 160 px of it. Over 90 ticks it
 * sinks and shakes, and on the 75th tick it releases either a scorpion or a burst of poison
 * clouds. It then fades out and removes itself. Draw clips the sprite so it appears to sink into
 * the floor rather than move.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using FMOD;

namespace MelneTia.Objects.Enemies
{
    class Sarcophagus : Object2D
    {
        /// <summary>
        /// Set once when the hero comes near and never cleared, so the fall runs only once.
        /// </summary>
        bool falling;
        /// <summary>
        /// Fall progress from 0 to 90; it also triggers the release on tick 75.
        /// </summary>
        int rotationCounter;
        /// <summary>
        /// Pixels the sprite has sunk; Draw removes this many rows from the bottom of the visible
        /// image.
        /// </summary>
        int fallOff;
        List<Texture2D> shatterTextures;
        /// <summary>
        /// Random horizontal jitter, rerolled every falling tick and added to the draw position.
        /// </summary>
        int xShake;

        public Sarcophagus(Vector2 position) : base(Loader.LoadTexture("Enemies/sarcophagus2", Loader.ContentGroup.LEVEL))
        {
            
            // The given position is treated as the top-left corner and Position is kept at the
            // bottom-right: passing (100, 200) stores (132, 264).
            Position = position + new Vector2(32, 64);
            CalculateCollisionBounds();            
            collidesWithSolid = true;
            isSolid = false;
            setOrigin(1, 1);
            SoundManager.CreateSound("Sarcofago", @"Content/Sound/Level 4/Sarcofago.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Sarcofago gas", @"Content/Sound/Level 4/Sarcofago gas.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            if (falling)
            {
                UpdateFall();
            }
            else
            {
                UpdateIdle();
            }
            base.Update(gameTime);
        }

        private void UpdateIdle()
        {
            // Distance is measured from the hero's position to the center of the box, not to
            // Position.
            if (Vector2.Distance(Sandbox.Self.hero.Position, collisionBounds.Center.ToVector2()) < 160) 
            {
                falling = true;
                SoundManager.PlaySceneSoundFX("Sarcofago", false);
            }
        }

        private void UpdateFall()
        {
            if (rotationCounter < 90)
            {
                rotationCounter++;
                // fallOff comes from Tween.Linear over the 90 ticks, with 64 as its end value, the
                // full sprite height.
                fallOff = (int)Tween.Linear(rotationCounter, 0, 64, 90);
                xShake = RNG.NextInt(-1, 1);
                // Runs inside the tick-limited branch, so the release happens exactly once.
                if (rotationCounter == 75)
                {
                    DoStuff();
                }
            }
            else
            {
                // Fades by 0.025 per tick, so it disappears about 40 ticks after the fall ends.
                alpha -= .025f;
                if (alpha <= 0f)
                {
                    kill = true;
                }
            }
            
        }

        private void DoStuff()
        {
            // The random value chooses between a scorpion and the gas cloud.
            int rng = RNG.NextInt(0, 2);
            switch(rng)
            {
                case 0:
                    // This scorpion can walk off ledges and starts with a zero-damage hurt, so it
                    // hops out knocked back and walks once it lands.
                    Scorpion scorp = new Scorpion(true,true,false);
                    scorp.Position = new Vector2(collisionBounds.Center.X, collisionBounds.Center.Y - 16);
                    Sandbox.Self.AddObject(scorp);
                    break;
                case 1:
                    SoundManager.PlaySceneSoundFX("Sarcofago gas", false);
                    // Nine clouds start at the box center and drift with small random velocities;
                    // the negative alphaDecay makes their alpha climb through the fade-in and
                    // fade-out range of PoisonCloud.
                    for (int i = 0; i < 9; i++)
                    {
                        PoisonCloud p = new PoisonCloud(new Vector2(collisionBounds.Center.X, collisionBounds.Center.Y));
                        p.scale = .45f;
                        p.scaleVariation = .0015f;
                        p.rotation = MathHelper.ToRadians(.25f);
                        p.alphaDecay = -.006f;
                        p.velocity = new Vector2(RNG.NextFloat(-.05f, .05f), RNG.NextFloat(-.025f, .08f));
                        Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
                    }
                    break;
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = ExtensionMethods.NormalizeRectangle(new Rectangle((int)Position.X, (int)Position.Y, -32, -64));
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Destination and source both lose fallOff rows but the destination top moves down by
            // the same amount, so the bottom edge stays put and the top rows show as the
            // sarcophagus sinks.
            spriteBatch.Draw(texture, new Rectangle(collisionBounds.Left + xShake,collisionBounds.Top + fallOff,32,64 - fallOff), new Rectangle(0,0,32,64 - fallOff), Color.White);
        }
    }
}

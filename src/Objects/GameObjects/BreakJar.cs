/*
 * Breaks into falling fragments and releases what it holds when hit by a sword. At construction it
 * loads a texture by size, with a different prefix on world 10 stage 2, and cuts that texture into
 * 8-pixel fragments. HitBySword calls Shatter and then SpawnContents. Shatter checks kill and
 * SpawnContents checks spawnedStuff, so a repeat hit neither emits a second burst of fragments nor
 * spawns the contents twice.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Utils;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Text;

namespace MelneTia.Objects.GameObjects
{
    class BreakJar : DynamicObject, ISwordable
    {
        /// <summary>
        /// Fragment source rectangles; Shatter places fragment i at grid column i % shatterAmmountX
        /// and row i / shatterAmmountX.
        /// </summary>
        List<Rectangle> shatterTexturesSources;

        /// <summary>
        /// One fragment per 8 pixels on each axis, so a 32x24 texture gives 4 by 3 fragments;
        /// integer division drops any partial strip.
        /// </summary>
        int shatterAmmountX;
        int shatterAmmountY;

        bool spawnedStuff;

        /// <summary>
        /// Only "scorpion" and "coin" spawn anything, and any other value spawns nothing; ammount
        /// is read only for coins.
        /// </summary>
        string contents;
        int ammount;

        public BreakJar(int size, string contents, int ammount, Vector2 position) : base(Loader.LoadTexture(GetJarName(size), Loader.ContentGroup.LEVEL))
        {
            this.contents = contents;
            this.ammount = ammount;

            this.Position = position;

            shatterAmmountX = texture.Width / 8;
            shatterAmmountY = texture.Height / 8;

            this.isSolid = false;
            this.ApplyGravity = true;
            this.collidesWithSolid = true;
            this.setOrigin(0, 0);

            // Registers the numbered breaking sounds that Shatter picks between at random.
            SoundManager.CreateSound("Vaso quebrando 1", "Content/Sound/Level 4/Vaso quebrando 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Vaso quebrando 2", "Content/Sound/Level 4/Vaso quebrando 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Vaso quebrando 3", "Content/Sound/Level 4/Vaso quebrando 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            this.ignoreCollisionWith.Add(typeof(BreakJar));
            this.ignoreCollisionWith.Add(typeof(MinecartPath));

            shatterTexturesSources = JewUtils.ShatterSource(texture, shatterAmmountX, shatterAmmountY);
        }

        /// <summary>
        /// Builds the content path, e.g. size 2 gives "Objects/jar2", or "Objects/astec_jar2" on
        /// world 10 stage 2; it is static because the base constructor call needs the name before
        /// the instance exists.
        /// </summary>
        public static string GetJarName(int size)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Objects/");

            if (Sandbox.Self.currentWorld == 10 && Sandbox.Self.currentStage == 2)
            {
                sb.Append("astec_");
            }

            sb.Append("jar");
            sb.Append(size);

            return sb.ToString();
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        void Shatter()
        {
            if (kill)
            {
                return;
            }

            SoundManager.PlaySceneSoundFX("Vaso quebrando " + RNG.NextInt(1, 4), false);

            for (int i = 0; i < shatterTexturesSources.Count; i++)
            {
                var item = shatterTexturesSources[i];
                // Each fragment sits at its grid cell plus 4 pixels, the middle of an 8-pixel
                // cell; with shatterAmmountX = 4, i = 5 is column 1, row 1, giving (Position.X +
                // 12, Position.Y + 12).
                Vector2 pos = new Vector2(4 + this.Position.X + (i % shatterAmmountX) * (this.texture.Width / shatterAmmountX), 4 + this.Position.Y + (i / shatterAmmountX) * (this.texture.Height / shatterAmmountY));
                var particle = new Particle(this.texture, pos);

                // Fragments start with a random sideways speed and a negative, upward Y speed,
                // then gain 0.1 downward per step and lose 0.025 alpha per step.
                particle.velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f));
                particle.acceleration = new Vector2(0, 0.1f);
                particle.alphaDecay = 0.025f;
                particle.alpha = 1f;
                particle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                particle.origin = new Vector2(0.5f, 0.5f);

                particle.ChangeSourceRect(item);

                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }

            // Setting kill here makes any later Shatter call return at its first check.
            this.kill = true;
        }

        void SpawnContents()
        {
            if (spawnedStuff)
            {
                return;
            }

            switch (contents)
            {
                case "scorpion":
                    {
                        for (int i = 0; i < 1; i++)
                        {
                            Scorpion scorpion = new Scorpion(false, true, false);
                            // Released objects appear at the jar's collision centre; the scorpion
                            // is nudged at random up to 3 pixels sideways.
                            scorpion.Position = collisionBounds.Center.ToVector2();
                            scorpion.Position.X += RNG.NextFloat(-3, 3);
                            Sandbox.Self.AddObject(scorpion);
                            // Sets a local switch named after this jar with "ScorpionReleased"
                            // appended.
                            SwitchManager.local.SetSwitch(this.name + "ScorpionReleased", true);
                        }
                    }
                    break;
                case "coin":
                    {
                        // Each coin gets its own random launch velocity; both Y bounds are
                        // negative, so every coin starts moving upward.
                        for (int i = 0; i < ammount; i++)
                        {
                            Coin coin = new Coin(true, "");
                            coin.Velocity = new Vector2(RNG.NextFloat(-3, 3), RNG.NextFloat(-1f, -2.5f));
                            coin.Position = collisionBounds.Center.ToVector2();
                            Sandbox.Self.AddObject(coin);
                        }
                    }
                    break;
                default:
                    break;
            }

            // Set after the switch, so unknown contents also mark the jar as spent.
            spawnedStuff = true;
        }

        public void HitBySword()
        {
            Shatter();
            SpawnContents();
        }
    }
}

/*
 * Models an ice block that can hold frozen contents. A fireball hit through Burn starts the melt,
 * plays a sound and sets an optional named switch. While melting, Update shrinks both scales by
 * 0.01 per frame and emits smoke over the block's bounds. Below a scale of 0.2 it releases a wolf
 * or snake once and fades, and it is removed when the scale drops below 0. Until release, Draw
 * shows the contents texture at the block's middle. KillSpawnedMonster lets outside code remove
 * the released creature.
 */
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Engine.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class MeltingIce : Object2D, IBurnable
    {
        private bool isMelting;

        private bool released;

        private string contents;

        private Texture2D contentsTexture;

        private Vector2 initialPosition;

        private AreaParticleGenerator<Particle> gen;

        private Switch targetSwitch;

        private Enemy spawnedMonster;

        public MeltingIce(String contents, Vector2 position, String targetSwitch, bool isRespawn) : base(Loader.LoadTexture("Objects/icyBlock"))
        {
            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(Loader.LoadTexture("Particles/smoke1"));
            textures.Add(Loader.LoadTexture("Particles/smoke2"));
            this.contents = contents;

            // An empty contents string loads no texture, which leaves contentsTexture null so Draw
            // skips it.
            if (contents != "")
                contentsTexture = Loader.LoadTexture("Objects/iced_" + contents);

            collidesWithSolid = false;
            gen = new AreaParticleGenerator<Particle>(Rectangle.Empty, textures);
            gen.rotationVariation = new Vector2(-3, 3);
            gen.initialXSpeed = new Vector2(-1, 1);
            gen.initialYSpeed = new Vector2(-1, -0.5f);
            gen.particlesPerCycle = 1;
            gen.followCamera = false;
            gen.spawnInterval = 48;
            gen.particleLayer = 4;
            gen.alphaDecayVariation = new Vector2(0.02f, 0.025f);

            if (!isRespawn)
            {
                // The origin is set to bottom center below, so a fresh placement is shifted by
                // half the width and the full height plus 2. For example, a 32×32 texture at (100,
                // 200) ends at (116, 234). A respawn passes an already shifted position.
                Position = position + new Vector2(texture.Width / 2, texture.Height + 2);
            }
            else
            {
                Position = position;
            }

            // Kept so the contents and the released creature sit at the block's unshrunk middle,
            // half a texture height above this anchor.
            initialPosition = Position;

            isSolid = true;
            setOrigin(0.5f, 1);

            SoundManager.CreateSound("Gelo derretendo", "Content/Sound/Level 6/Gelo derretendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            if (!string.IsNullOrEmpty(targetSwitch))
            {
                this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            }
        }

        public string GetContents()
        {
            return contents;
        }

        public override void Update(GameTime gameTime)
        {
            if (isMelting)
            {
                gen.particleArea = collisionBounds;
                gen.Update(gameTime);

                // Smoke particles shrink along with the block but never below 0.45.
                gen.initialScale = new Vector2(Math.Max(ScaleX, 0.45f));
                ScaleX -= 0.01f;
                ScaleY -= 0.01f;

                // From a scale of 1, release comes after about 81 melting frames and removal after
                // about 101.
                if(ScaleX < 0.2f)
                {
                    if(!released)
                        Release();

                    alpha -= 0.05f;
                }

                if(ScaleX < 0)
                {
                    kill = true;
                }
            }
            base.Update(gameTime);
        }

        public void Burn(HeroFireball fireball)
        {
            if (!isMelting)
            { 
                isMelting = true;
                SoundManager.PlaySceneSoundFX("Gelo derretendo").setVolume(0.5f);
            }
            // The fireball detonates on every hit, including hits after melting has begun.
            fireball.Detonate();

            if(targetSwitch != null)
            {
                // The switch is set on every burn, not just the first.
                targetSwitch.value = true;
            }
        }

        public bool GetBurnHurtImmunity(HeroFireball fireball)
        {
            return false;
        }

        public void KillSpawnedMonster()
        {
            // Does nothing until Release has created a creature.
            if(spawnedMonster != null)
            {
                spawnedMonster.kill = true;
            }
        }

        private void Release()
        {
            released = true;
            // Contents other than "wolf" or "snake" spawn nothing, and spawnedMonster stays null.
            switch (contents)
            {
                case "wolf":
                    Wolf a = new Wolf(false)
                    {
                        Position = new Vector2(initialPosition.intX(), initialPosition.intY() - texture.Height / 2)
                    };
                    a.Hurt(0);
                    Sandbox.Self.AddObject(a);
                    spawnedMonster = a;
                    break;
                case "snake":
                    IceSnake b = new IceSnake(new Vector2(initialPosition.intX(), initialPosition.intY() - texture.Height / 2), true, "", "");
                    b.Hurt(0);
                    Sandbox.Self.AddObject(b);
                    spawnedMonster = b;
                    break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (contentsTexture != null && !released)
            {
                // Drawn centered on the same point where a creature would spawn, and issued before
                // the block's own draw call.
                spriteBatch.Draw(contentsTexture, new Vector2(initialPosition.intX(), initialPosition.intY() - texture.Height / 2),
                    null, Color.White,0, new Vector2(contentsTexture.Width/2, contentsTexture.Height/2), 1, SpriteEffects.None, 0);
            }
            base.Draw(spriteBatch);
        }
    }
}

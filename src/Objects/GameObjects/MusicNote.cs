/*
 * Implements a collectible music note tied to a per-world, per-stage save switch. A note whose
 * switch is already set appears as a ghostly copy with another texture; collecting that copy plays
 * the sound, sets the local switch and shows the note box but adds nothing. A first collection
 * also sets the save switch, raises the HUD, stat and save counts, may award an achievement and
 * makes every miniboss portal recount. Each Update bobs the note, pulses its glow and spawns
 * sparkles, then tests the hero's bounds directly because normal collision is ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class MusicNote : Object2D, ILightSource
    {
        /// <summary>
        /// True when the note was collected in an earlier play, read from the global switch in the
        /// constructor.
        /// </summary>
        public bool ghostly;
        public int index;
        Switch _globalSwitch;
        Vector2 _initialPosition;
        float _floatCounter;
        int _particleCounter;
        Texture2D _glow;
        float _glowScale;
        List<MiniBossPortal> _minibossPortals;
        Hero heroRef;

        PointLight light = new PointLight();

        public MusicNote(int index, Vector2 position) : base(Loader.LoadTexture("Objects/music_note", Loader.ContentGroup.LEVEL))
        {
            this.index = index;

            position += new Vector2(texture.Width / 2, texture.Height / 2);
            // The key joins world, stage and index; for example world 2, stage 3, note 5 gives
            // F2A3MN5, so indexes must be unique within a stage.
            _globalSwitch = Save.StageSave.saveInfo.globalSwitches.GetSwitch(
                "F" + Sandbox.Self.currentWorld.ToString()
                + "A" + Sandbox.Self.currentStage.ToString()
                + "MN" + index.ToString()
            );
            _initialPosition = Position = position;
            if (_globalSwitch.value)
            {
                ghostly = true;
                texture = Loader.LoadTexture("Objects/music_note2", Loader.ContentGroup.LEVEL);
            }

            _glow = Loader.LoadTexture("Objects/itemGlow", Loader.ContentGroup.LEVEL);

            isSolid = false;
            collidesWithSolid = false;

            SoundManager.CreateSound("NoteGet", @"Content/Sound/All/Coin_G.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ignoreCollisionWith.Add(typeof(Coin));
            ignoresCollision = true;
        }

        public override void Initialize()
        {
            // Two notes with the same index would share one save switch, so a duplicate stops the
            // stage with an exception.
            if (Sandbox.Self.GetObjects<MusicNote>().Any(x => x.index == index && x != this))
            {
                throw new Exception("Duplicate Music Note index found");
            }

            // Portals are fetched once here and recount after each new note.
            _minibossPortals = Sandbox.Self.GetObjects<MiniBossPortal>();

            CalculateCollisionBounds();
            heroRef = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), texture.Width, texture.Height).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime)
        {
            _particleCounter++;
            if (_particleCounter == 20)
            {
                AddParticle();
                _particleCounter = 0;
            }

            // The glow scale swings between 0.6 and 1.0 and uses the phase from before this
            // update's increment.
            _glowScale = 0.8f + (float)(Math.Sin(_floatCounter) * 0.2f);

            _floatCounter += 0.06f;
            Position.X = _initialPosition.X;
            // X is reset every update and Y bobs 3 pixels either way; at 0.06 radians per update a
            // full cycle takes about 105 updates.
            Position.Y = _initialPosition.Y + (float)Math.Sin(_floatCounter) * 3;

            UpdateLight();
            VerifyCollisionWithHero();
            base.Update(gameTime);
        }

        void AddParticle()
        {
            // Off-screen notes skip the sparkle, but the 20-update timer keeps running.
            if (!onScreen)
                return;

            var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.LoopOnce);
            particle.angle = RNG.NextFloat() > 0.5f ? 0 : MathHelper.PiOver4;
            particle.color = Color.LightGoldenrodYellow;
            Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
        }

        void AddExplodeParticles()
        {
            for (int i = 0; i < 5; i++)
            {
                var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.InfiniteLoop);
                particle.alphaDecay = 0.1f;
                particle.alpha = 2;
                particle.angle = RNG.NextFloat() > 0.5f ? 0 : MathHelper.PiOver4;
                particle.color = Color.White;
                Sandbox.Self.particleLayers[4].AddSimpleParticle(particle);
            }
        }

        public void VerifyCollisionWithHero()
        {
            if (kill)
                return;

            if (heroRef.collisionBounds.Intersects(collisionBounds))
            {
                SoundManager.PlaySceneSoundFX("NoteGet", false);
                // The local switch is set on every pickup, ghostly or not.
                SwitchManager.local.SetSwitch(_globalSwitch.name, true);

                if (!ghostly)
                {
                    _globalSwitch.value = true;
                    Sandbox.Self.hud.musicBox.IncrementMusicNotes();
                    Sandbox.Self.hud.musicBox.Show();
                    SteamManager.IncrementStats("NOTES" + Sandbox.Self.currentWorld.ToString());
                    Save.StageSave.saveInfo.totalMusicNotes++;

                    int TotalNotesWorlds = SwitchesValuesHelper.CountBaseGameMusicNotes(Save.StageSave);
                    Console.WriteLine("TOTAL NOTES "+TotalNotesWorlds);
                    // The count must equal exactly 36 or 72 at this pickup for an achievement to
                    // fire.
                    if (TotalNotesWorlds == 36)
                    {
                        AchievementSystem.Achieve(32);
                    }
                    else if (TotalNotesWorlds == 72)
                    {
                        AchievementSystem.Achieve(31);
                    }

                    foreach (MiniBossPortal mbp in _minibossPortals)
                        mbp.RecountNotes();
                }

                Sandbox.Self.hud.noteBox.Show();

                kill = true;
                AddExplodeParticles();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The glow is drawn first, centred on the bounds with its origin at the texture
            // middle, so the note sprite sits on top of it.
            spriteBatch.Draw(_glow, collisionBounds.Center.ToVector2(), null, Color.LightGoldenrodYellow * 0.8f, 0, new Vector2(_glow.Width / 2f, _glow.Height / 2f), _glowScale, SpriteEffects.None, 0);
            base.Draw(spriteBatch);
        }

        public Light GetLight()
        {
            light.Color = new Color(243, 232, 62);
            light.Intensity = 0.6f;
            // Scale is twice the width plus 12; for example, a 20-pixel-wide note gives 64.
            light.SetScale = (collisionBounds.Width + 12) * 2;
            light.Enabled = true;
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.SetScale = (collisionBounds.Width + 12) * 2;
            light.Position = collisionBounds.Center.ToVector2();
        }
    }
}

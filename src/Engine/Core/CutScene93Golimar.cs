/*
 * Runs the Golimar boss intro and hands control to the fight. The doors named "Door E" are
 * disabled when the cutscene starts and removed when it ends. Without checkpoint 2, the hero rises
 * into view and a scarab sprite flies from the hero to the cat, which transforms and talks. The
 * music then fades and the boss music replaces it. Every later event time is shifted by a value
 * taken from the music clock, so the action lands on the harmony. With checkpoint 2, the scripted
 * part is skipped and the fight starts at once. Escaravelho is the animated Spriter object used
 * for the scarab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using MelneTia.Objects.Events;
using MelneTia.Core;
using static MelneTia.Core.Animation;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;

namespace MelneTia.Engine.Core
{
    internal class CutScene93Golimar : Cutscene
    {
        GatosoBoss gatoso;

        /// <summary>
        /// Hero Y saved before the hero is pushed 60 down. AppearHero brings the hero back to this
        /// value plus 32.
        /// </summary>
        float heroDeriredPositionY;
        /// <summary>
        /// Created in the constructor but added to the scene only at AddEscaravelho, 21150 ms after
        /// the music offset.
        /// </summary>
        Escaravelho escaravelho;
        /// <summary>
        /// Target for MoveEscaravelhoUp: 60 right and 70 up from where the scarab is placed.
        /// </summary>
        Vector2 escaravelhoUpPosition;
        int offset;
        /// <summary>
        /// Volume for the base music channel, lowered by FadeOutMusic. It is reset to 1 before the
        /// fade is scheduled.
        /// </summary>
        float musicVolume;
        PrincesaZumbie princesa;


        List<Door> _doors;

        public CutScene93Golimar(Rectangle area, string name) : base(area, name)
        {
            princesa = Sandbox.Self.GetObjectByName<PrincesaZumbie>("PrincesaZumbie");


            gatoso = Sandbox.Self.GetObjectByName<GatosoBoss>("Golimar");
            heroCanBlink = false;
            // The same doors are looked up again by name in OnCutsceneEnd and killed there, so the
            // player cannot leave until the intro is over.
            _doors = Sandbox.Self.GetObjectsByName<Door>("Door E").ToList();
            foreach (Door door in _doors)
            {
                door.Enabled = false;
            }

            // Checkpoint 2 skips the whole intro and goes straight to the boss music, the active
            // boss and the crying princess.
            if (Sandbox.Self.checkPoint != 2)
            {
                princesa.grade.SetAnimation("open", false);
                heroDeriredPositionY = hero.Position.Y;
                hero.ApplyGravity = false;
                // Gravity and solid collisions are off so the hero can be moved from below the
                // floor without being pushed or made to fall.
                hero.collidesWithSolid = false;

                hero.Position.X += 10;
                hero.Position.Y += 60;
                hero.animation.flip = SpriteEffects.None;
                // Alpha starts at -1, and AppearHero steps it toward 0. The hero is set fully
                // visible only when the hero's state becomes "idle".
                hero.animation.alpha = -1;
                hero.Velocity = Vector2.Zero;
                escaravelho = new Escaravelho(hero.Position);

                AddEvent(UnlockCamera, 0);

                AddEvent(AppearHero, 0, 3150);

                // This first walk is not shifted by the music offset, unlike the walks added
                // below.
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3150, 3600));

                int startAux = 1;
                if (MusicManager.Self.eventIsPlaying)
                {
                    uint currenteventposition = 0;
                    MusicManager.Self.currentEvent.melodyChannel.getPosition(out currenteventposition, FMOD.TIMEUNIT.MS);
                    if (currenteventposition < MusicManager.Self.currentHarmony.duration)
                    {
                        // An event melody is still within its first harmony length, so the target
                        // is pushed to the end of the next harmony.
                        startAux = 2;
                    }
                }

                uint currentMusicPosition = 0;
                MusicManager.Self.musicBaseChannel.getPosition(out currentMusicPosition, FMOD.TIMEUNIT.MS);
                // Time to the chosen harmony boundary. With duration 4000, entry_time 1000 and
                // position 2500, startAux 1 gives 2500 and startAux 2 gives 6500. Abs keeps the
                // result non-negative.
                int startPositionBoss = (int)(MusicManager.Self.currentHarmony.duration * startAux - (currentMusicPosition - MusicManager.Self.currentHarmony.entry_time));
                startPositionBoss = Math.Abs(startPositionBoss);

                Console.WriteLine("cutscene offset " + startPositionBoss);

                // When the boundary is closer than verificationOffset, the playing melody is
                // stopped and the next event is started. That event is then seeked to
                // startPositionBoss.
                if (startPositionBoss < MusicManager.Self.verificationOffset)
                {
                    MusicManager.Self.currentEvent.melodyChannel.stop();
                    MusicManager.Self.TryPlayNextEvent();
                    MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)startPositionBoss, FMOD.TIMEUNIT.MS);
                }


                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3150 + startPositionBoss, 3300 + startPositionBoss));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 14150 + startPositionBoss, 14300 + startPositionBoss));

                AddEvent(() =>
                {
                    gatoso.PlayMiau();
                }, 6000 + startPositionBoss);
                AddEvent(() =>
                {
                    gatoso.PlayMiau();
                }, 16000 + startPositionBoss);

                AddEvent(AddEscaravelho, 21150 + startPositionBoss);
                AddEvent(ArrepiaGato, 21450 + startPositionBoss);
                // With start and end times, MoveEscaravelhoUp is called over 2000 ms. Each call
                // steps the scarab 0.22 toward escaravelhoUpPosition.
                AddEvent(MoveEscaravelhoUp, 22150 + startPositionBoss, 24150 + startPositionBoss);
                AddEvent(BrilhaEscaravelho, 24150 + startPositionBoss);
                AddEvent(ChoraPrincesa, 24250 + startPositionBoss);
                AddEvent(BrilhaGato, 24450 + startPositionBoss);
                // From 25150 to 26000 after the offset, each call leaves a particle and moves the
                // scarab toward the cat. At 26000 the scarab is killed and the cat enters "intro".
                AddEvent(MoveEscaravelhoToGato, 25150 + startPositionBoss, 26000 + startPositionBoss);
                AddEvent(RemoveEscaravelho, 26000 + startPositionBoss);
                AddEvent(TransformaGato, 26000 + startPositionBoss);

                AddEvent(FechaGradePrincesa, 33000 + startPositionBoss);




                musicVolume = 1;
                AddEvent(CalaBocaGato, 43100 + startPositionBoss);
                AddEvent(FalaGato, 54655 + startPositionBoss);
                AddEvent(CalaBocaGato, 65750 + startPositionBoss);
                // Each call lowers musicVolume by 0.05, so 20 calls take it from 1 to 0. At 74800
                // the base channel is paused, the boss music starts, the camera areas are
                // triggered again and the boss begins fighting.
                AddEvent(FadeOutMusic, 74350 + startPositionBoss, 74800 + startPositionBoss);
                AddEvent(ChangeMusic, 74800 + startPositionBoss);
                AddEvent(UnlockCamera, 74800 + startPositionBoss);
                AddEvent(ActivateGato, 74800 + startPositionBoss);
            }
            else
            {
                ChangeMusic();
                ActivateGato();
                ChoraPrincesa();
            }
        }

        void FechaGradePrincesa()
        {
            princesa.grade.SetAnimation("closing", false);
        }
        void ChoraPrincesa()
        {
            princesa.anim.SetAnimation("crying", false);
        }
        void ActivateGato()
        {
            gatoso.ChangeState("idle", true);
            gatoso.fightStarted = true;
        }

        void FadeOutMusic()
        {
            // Works on the field rather than reading the channel, so the fade depends on the reset
            // to 1 in the constructor.
            musicVolume -= 0.05f;
            MusicManager.Self.musicBaseChannel.setVolume(musicVolume);
        }
        void ChangeMusic()
        {
            // The base channel is paused, not stopped. CutScene93MorteGatoso later resumes it and
            // pauses gatoso.bossMusic.
            MusicManager.Self.musicBaseChannel.setPaused(true);
            gatoso.InitMusic();
        }



        private void AppearHero()
        {
            // Y starts at the saved value plus 60 and steps toward the saved value plus 32 by 0.15
            // per call, so the hero rises 28 units.
            hero.animation.alpha = hero.animation.alpha.StepTowards(0, 0.003f);
            hero.Position.Y = hero.Position.Y.StepTowards(heroDeriredPositionY + 32, 0.15f);

            // Once the hero reaches "idle", the final alpha, facing and Y are forced, whatever the
            // stepping has reached.
            if (hero.currentState.name == "idle")
            {
                hero.animation.flip = SpriteEffects.None;
                hero.animation.alpha = 1;
                hero.Position.Y = heroDeriredPositionY + 32;
            }
        }

        void AddEscaravelho()
        {
            Sandbox.Self.AddObject(escaravelho);
            // The scarab is placed on the hero only when it is added, so it follows wherever the
            // hero walked. The upward target is measured from this point.
            escaravelho.Position = hero.Position;
            escaravelhoUpPosition = escaravelho.Position + new Vector2(60, -70);


        }
        void ArrepiaGato()
        {
            gatoso.ChangeState("arrepiado_prep", true);
        }
        void BrilhaGato()
        {
            gatoso.ChangeState("arrepiado_brilho_aparecendo", true);
        }
        void BrilhaEscaravelho()
        {
            escaravelho.ChangeState("piscando");
        }
        void MoveEscaravelhoUp()
        {
            escaravelho.Position = escaravelho.Position.StepTowards(escaravelhoUpPosition, 0.22f);
        }
        void RemoveEscaravelho()
        {
            escaravelho.kill = true;
        }
        void TransformaGato()
        {
            gatoso.ChangeState("intro", true);
        }
        void CalaBocaGato()
        {
            gatoso.ChangeState("idle_cutscene", true);
        }
        void FalaGato()
        {
            gatoso.ChangeState("idle_falando", true);
        }
        void MoveEscaravelhoToGato()
        {

            // Each call drops a fading copy of the energy texture at the scarab's current position
            // on particle layer 1, leaving a trail behind it.
            Particle particle = new Particle(Loader.LoadTexture("Enemies/DLC_MORTOS/Escaravelho/escaravelho_energia", Loader.ContentGroup.LEVEL), escaravelho.Position);
            particle.alphaDecay = 0.09f;
            Sandbox.Self.particleLayers[1].AddSimpleParticle(particle);

            // Steps by 6 toward a point 9 left and 16 above the cat's position. The extra 3 upward
            // per call bends the path.
            escaravelho.Position = escaravelho.Position.StepTowards(gatoso.Position + new Vector2(-9, -16), 6);
            escaravelho.Position.Y -= 3;
        }

        void UnlockCamera()
        {
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossGatoso").Trigger();
            Sandbox.Self.GetObjectByName<CameraArea>("CameraBossGatosoCut").Trigger();


        }



        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.collidesWithSolid = true;
            hero.ChangeState("idle", true);
            // Fresh lookup by name; this local shadows the _doors field.
            var _doors = Sandbox.Self.GetObjectsByName<Door>("Door E");

            foreach (Door door in _doors)
            {
                door.kill = true;
            }

        }
    }

    /// <summary>
    /// Scarab sprite driven by a Spriter animation. The skeleton is read from an .scml file under
    /// Content, and each image or sound it references is registered before the animator is built.
    /// </summary>
    internal class Escaravelho : Object2D
    {
        public MonoGameAnimator animation;
        public Escaravelho(Vector2 position, int layer = 1) : base(null)
        {
            spriteLayer = layer;
            // Reads the Spriter project from a fixed Content path. SpriterReader parses the whole
            // file text at construction time.
            StreamReader content = new StreamReader("Content/Enemies/DLC_MORTOS/Escaravelho/escaravelho.scml");
            Spriter spriter = SpriterReader.Default.Read(content.ReadToEnd());

            DefaultProviderFactory<ISprite, string> factory = new DefaultProviderFactory<ISprite, string>(new Config());
            RegisterTextures(spriter, "Enemies/DLC_MORTOS/Escaravelho", factory);

            // Only the first entity in the project is animated.
            animation = new MonoGameAnimator(spriter.Entities[0], factory);
            animation.Position = position;
            // When "piscando" finishes, OnFinishPiscando switches to "idle_brilhando", so the
            // blink plays once and then holds the glowing idle.
            animation.AddFinishCallback("piscando", OnFinishPiscando);
            ChangeState("idle");
        }

        public void ChangeState(string name)
        {

            animation.Play(name);
        }
        public override void Update(GameTime gameTime)
        {
            // Position is copied into the animator each frame before updating it. This way
            // position changes made by the cutscene, such as StepTowards calls, show up in the
            // drawing.
            animation.Position = Position;
            // The animator is advanced by the frame's elapsed time in milliseconds.
            animation.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            base.Update(gameTime);
        }
        void OnFinishPiscando()
        {
            ChangeState("idle_brilhando");
        }
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        // Sound entries become FMOD sounds loaded from a .wav path built by
                        // FormatPath. They are registered under the file name and skip the texture
                        // branch.
                        string soundPath = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
                        FMOD.Sound newSound = SoundManager.CreateSound(file.Name, soundPath, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                        continue;
                    }

                    string path = FormatPath(folder, file, spriterName);
                    Texture2D texture = null;
                    texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);
                    // When a texture fails to load, no sprite is registered for that file.
                    if (texture != null)
                    {
                        TextureSprite newSprite = new TextureSprite(texture);
                        providerFactory.SetSprite(spriter, folder, file, newSprite);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a content path without extension. Spriter name "Enemies/DLC_MORTOS/Escaravelho",
        /// folder "body" and file "wing.png" give "Enemies/DLC_MORTOS/Escaravelho/body/wing". An
        /// empty folder name gives "Enemies/DLC_MORTOS/Escaravelho/wing".
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
            if (String.IsNullOrEmpty(folder.Name))
            {
                return string.Format("{0}/{1}", spriterName, fileName);
            }
            return string.Format("{0}/{1}/{2}", spriterName, folder.Name, fileName);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Only the Spriter animator is drawn.
            animation.Draw(spriteBatch);
        }
    }
}

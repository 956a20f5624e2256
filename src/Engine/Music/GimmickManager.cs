/*
 * Sets up level-specific sounds, switches and preloaded assets when a level loads, and drives
 * per-frame ambience volumes in the water levels. LoadGimmicks must run for a level before
 * UpdateGimmick, because UpdateGimmick uses the hero, the channels and listaCurrents that
 * LoadGimmicks assigns. VerifyVariation picks which numbered variant of a harmony ID to play in
 * world 1, stage 1, keeping its choice in static fields between calls. tryPlayMiragem restarts the
 * mirage sound only when it is not already playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using FMOD;

using MelneTia.Scenes;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Engine.Core;

namespace MelneTia.Engine.Music
{
    internal class GimmickManager
    {
        /// <summary>
        /// Taken from Sandbox in LoadGimmicks; UpdateGimmick reads its OnWater flag.
        /// </summary>
        private static Hero hero;
        //Level 3
        private static Channel ambienceFD;
        /// <summary>
        /// Both ambience loops start muted and are switched between full volume and silence by
        /// UpdateGimmick, so they stay in sync instead of restarting.
        /// </summary>
        private static Channel ambienceDD;
        private static Channel correntezaChannel;
        //Level 4
        private static Channel miragemChannel;
        /// <summary>
        /// Recreated empty in each level with water currents; UpdateGimmick plays the current sound
        /// whenever the list is not empty.
        /// </summary>
        public static List<WaterCurrent> listaCurrents;
        /// <summary>
        /// Built ahead of the cutscenes in world 7 act 3 and world 10 act 4 and exposed for other
        /// code to use.
        /// </summary>
        public static Bloom PreLoadedBloom;
        public static void LoadGimmicks(int world, int act)
        {
            #region GimmickManager for World 0 - Act 1
            if (world == 0 && act == 1)
            {
                SoundManager.CreateSound("Sound_Scroll", "Content/Sound/All/Sound_Scroll.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

                // The global switch is stored in the save, so the local flag that starts the angel
                // conversation is set only on the first visit of the save file.
                if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("JaEsteveNaVila").value)//verifica se é a primeira vez em q visitamos a vila
                {
                    //eha! a primeira vez!
                    SwitchManager.local.SetSwitch("primeiraVezNaVila", true);//FLAG: ativa a conversa do anjo

                    Save.StageSave.saveInfo.globalSwitches.SetSwitch("JaEsteveNaVila", true);//atualiza pra nao repetir a conversa
                }
                // The prologue clips are registered only after world 8 is beaten and until the
                // world 10 prologue has been watched.
                if (Save.StageSave.saveInfo.globalSwitches.GetSwitch("world8Beaten").value && !Save.StageSave.saveInfo.globalSwitches.GetSwitch("watchedWorld10Prologue").value)
                {
                    DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("cut1", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-1.ogg");
                    SoundManager.CreateSound("prologoSound", "Content/Music/0/Act1/Prologo" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                    DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("cut2", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-2.ogg");
                }
            }
            #endregion
            #region GimmickManager for World 1 - Act 1
            if (world == 1 && act == 1)
            {
                SwitchManager.local.SetSwitch("cutSceneArrows", true);
            }
            #endregion
            // Assigned here for every level, before the blocks that read hero.
            hero = Sandbox.Self.hero;
            #region GimmickManager for World 3 - Act 2
            if (world == 3 && act == 2)
            {
                if (hero.isShieldUpgradeAvaible == true)
                {
                    SwitchManager.local.SetSwitch("hasShieldUpgrade", true);
                }
                // Both loops start together at volume 0, and UpdateGimmick unmutes the one that
                // matches whether the hero is in water.
                SoundManager.CreateSound("ambienceFD", "Content/Sound/NewFX/Ambiencia 32 fd.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                SoundManager.CreateSound("ambienceDD", "Content/Sound/NewFX/Ambiencia 32 dd.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                ambienceFD = SoundManager.PlaySceneSoundFX("ambienceFD", false);
                ambienceDD = SoundManager.PlaySceneSoundFX("ambienceDD", false);
                ambienceFD.setVolume(0f);
                ambienceDD.setVolume(0f);

                listaCurrents = new List<WaterCurrent>();
                SoundManager.CreateSound("Correnteza", "Content/Sound/Level 3/Correnteza.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                correntezaChannel = SoundManager.PlaySceneSoundFX("Correnteza", false);
                correntezaChannel.setVolume(0f);

            }
            #endregion
            #region GimmickManager for World 4 - Act 1
            if (world == 4 && act == 1)
            {
                SoundManager.CreateSound("Miragem", "Content/Sound/Level 4/Miragem.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            }
            #endregion
            #region GimmickManager for World 7 - Act 2
            if (world == 7 && act == 2)
            {
                // Reuses the "ambienceDD" name with a different file, so UpdateGimmick drives this
                // level's underwater loop through the same channel field.
                SoundManager.CreateSound("ambienceDD", "Content/Sound/Level 7/Underwater 72.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                ambienceDD = SoundManager.PlaySceneSoundFX("ambienceDD", false);
                ambienceDD.setVolume(0f);
                listaCurrents = new List<WaterCurrent>();
                SoundManager.CreateSound("Correnteza", "Content/Sound/Level 3/Correnteza.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                correntezaChannel = SoundManager.PlaySceneSoundFX("Correnteza", false);
                correntezaChannel.setVolume(0f);
            }
            #endregion
            #region GimmickManager for World 11 - Act 1
            if (world == 11 && act == 1)
            {
                listaCurrents = new List<WaterCurrent>();
                SoundManager.CreateSound("Correnteza", "Content/Sound/Level 3/Correnteza.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                correntezaChannel = SoundManager.PlaySceneSoundFX("Correnteza", false);
                correntezaChannel.setVolume(0f);
            }
            #endregion
            #region GimmickManager for World 7 - Act 3
            if (world == 7 && act == 3) //cutscene 73
            {
                Cutscene73SwordAndSorcery.sorc = new CutsceneSorcerer(new Vector2(2000, 2000)); // used to sync audios

                // These loads fill the LEVEL content group before the cutscene starts.
                var heroTextureForCutscene1 = global::SkinManager.GetCurrentSkin().SSJTexture;
                var heroTextureForCutscene2 = global::SkinManager.GetCurrentSkin().SuperHeroDashTexture;
                var shipTexture = Loader.LoadTexture("Objects/nave_ss_2", Loader.ContentGroup.LEVEL);
                var boltTexture = Loader.LoadTexture("Objects/thunderbolt", Loader.ContentGroup.LEVEL);

                var gobletTexture = Loader.LoadTexture("Enemies/bossSorcerer/goblet", Loader.ContentGroup.LEVEL);
                var missileText = Loader.LoadTexture("Enemies/bossSorcerer/magicMissile/missile", Loader.ContentGroup.LEVEL);
                Loader.LoadTexture("Enemies/bossSorcerer/magicMissile/mpHit", Loader.ContentGroup.LEVEL);
                var pikeTexture = Loader.LoadTexture("Enemies/bossYeti/icepike", Loader.ContentGroup.LEVEL);

                var smokeText1 = Loader.LoadTexture("Particles/smoke1", Loader.ContentGroup.LEVEL);
                var smokeText2 = Loader.LoadTexture("Particles/smoke2", Loader.ContentGroup.LEVEL);
                // Loads fpart1 to fpart3.
                for (int part = 1; part < 4; part++)
                {
                    Loader.LoadTexture("Enemies/bossSorcerer/fpart" + part.ToString(), Loader.ContentGroup.LEVEL);
                }
                // Registers the cutscene's voice, effect and loop sounds up front so they can be
                // played by name later.
                SoundManager.CreateSound("princesatheme", "Content/Sound/princesa/73princesa.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("part2", "Content/Sound/Level 7/73 cut 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("part3", "Content/Sound/Level 7/73 cut 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("minibolt", "Content/Sound/Level 7/mini bolt.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("nave", "Content/Sound/Level 7/Nave.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("tremor", "Content/Sound/Level 7/Tremor.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("Gelo quebrando", "Content/Sound/Level 6/Gelo quebrando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("Quebrando madeira", "Content/Sound/Level 6/Quebrando madeira.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("Empurrando bloco de madeira", "Content/Sound/Level 6/Empurrando bloco de madeira.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
                SoundManager.CreateSound("drop_ice", "Content/Enemies/bossDragon/Dragao Blue Crystal bloco d gelo caindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("wind_crystal", "Content/Enemies/bossDragon/Dragao Blue Crystal nuvens.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("freeze_crystal", "Content/Enemies/bossDragon/Dragao Blue Crystal nuvem congelando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                PreLoadedBloom = new Bloom(5);
            }
            #endregion
            #region GimmickManager for World 10 - Act 4
            if (world == 10 && act == 4)
            {
                var heroTexture = global::SkinManager.GetCurrentSkin().SSJTexture;
                var swordTexture = Loader.LoadTexture("Objects/espada_brilhando", Loader.ContentGroup.LEVEL);
                SoundManager.CreateSound("Pedra caindo", "Content/Sound/Level 10/Pedregulho.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

                DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererFinal", "Content/Sound/Level 10/sorcererFinal.ogg");
                DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererFinal2", "Content/Sound/Level 10/sorcererFinal2.ogg");
                // This repeated registration returns early inside CreateDisconectedMelodyEvent,
                // because the name and path match.
                DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sorcererFinal2", "Content/Sound/Level 10/sorcererFinal2.ogg");
                PreLoadedBloom = new Bloom(8);
            }
            #endregion
        }
        /// <summary>
        /// Must be called with the same world and act that were passed to LoadGimmicks, or the
        /// channels and list it reads may be unset.
        /// </summary>
        public static void UpdateGimmick(int world, int act)
        {
            #region Update GimmickManager for World 3 - Act 2
            if (world == 3 && act == 2)
            {
                // A hard switch with no fade: in water only the underwater loop is audible, and on
                // land only the surface loop.
                if (hero.OnWater)
                {
                    ambienceFD.setVolume(0f);
                    ambienceDD.setVolume(1f);
                }
                else
                {
                    ambienceFD.setVolume(1f);
                    ambienceDD.setVolume(0f);
                }
                if (listaCurrents.Count > 0)
                {
                    correntezaChannel.setVolume(1f);
                }
                else
                {
                    correntezaChannel.setVolume(0f);
                }
            }
            #endregion
            #region Update GimmickManager for World 7 - Act 2
            if (world == 7 && act == 2)
            {
                if (hero.OnWater)
                {
                    ambienceDD.setVolume(1f);
                }
                else
                {
                    ambienceDD.setVolume(0f);
                }
                if (listaCurrents.Count > 0)
                {
                    correntezaChannel.setVolume(1f);
                }
                else
                {
                    correntezaChannel.setVolume(0f);
                }
            }
            #endregion
        }
        /// <summary>
        /// True once the player has reached checkpoint 1 or later; it moves the selected variant up
        /// by 2.
        /// </summary>
        private static bool xpandDong
        {
            get { return Sandbox.Self.checkPoint >= 1; }
        }
        private static bool lastXpandDongState;
        private static string lastMusicID;
        public static int lastVariation;
        /// <summary>
        /// In world 1, stage 1, replaces the last character of a harmony ID with a variant number.
        /// Cutscene IDs ("CUT…") and "END" pass through unchanged. The variant alternates 1, 2, 1
        /// while the same ID repeats, and becomes 3 or 4 after the checkpoint. For example, with
        /// "A1" repeated, no checkpoint, and the current music section ID ending in '1',
        /// lastVariation goes 1 then 2, and "A2" is returned.
        /// </summary>
        public static string VerifyVariation(string harmonyID)
        {
            if (Sandbox.Self.currentStage != 1 || Sandbox.Self.currentWorld != 1) return harmonyID;

            if (harmonyID.StartsWith("CUT")) return harmonyID;
            if (harmonyID == "END") return harmonyID;

            // Drops the trailing character; what remains is the base ID compared with lastMusicID.
            harmonyID = harmonyID.Remove(harmonyID.Count() - 1);

            uint playbackTime;
            Sandbox.Self.musicManager.musicBaseChannel.getPosition(out playbackTime, TIMEUNIT.MS);
            playbackTime -= 3000; //music starts at 3 secs

            // Finds the music section whose entry time is at or below the playback time and the
            // next section's entry time above it, then reads the variant digit from that section's
            // ID. If no section matches, lastVariation keeps the value from the previous call.
            for (int i = 1; i < Sandbox.Self.musicManager.eventInfo.Count(); i++)
            {
                if (playbackTime >= Sandbox.Self.musicManager.eventInfo[i - 1].entry_time && playbackTime < Sandbox.Self.musicManager.eventInfo[i].entry_time)
                {
                    // A section ID not ending in a digit gives 1, which becomes 2 after the
                    // increment below.
                    if (!int.TryParse(Sandbox.Self.musicManager.eventInfo[i - 1].ID.Last().ToString(), out lastVariation))
                    {
                        lastVariation = 1;
                        break;
                    }

                    if (!xpandDong) break;

                    // After the checkpoint, section variants 3 and 4 map back to 1 and 2 before
                    // the increment. For example, '3' gives 3 - 2 = 1, then 2, and the returned
                    // suffix is 2 + 2 = 4.
                    lastVariation -= 2;
                    break;
                }
            }


            lastVariation++;

            // Restarts at variant 1 when the checkpoint state has just changed, when the previous
            // ID was "M5V", or when "M5V" arrives after the checkpoint.
            if ((lastXpandDongState != xpandDong) || (lastMusicID == "M5V") || (harmonyID == "M5V" && xpandDong))
            {
                lastVariation = 1;
            }

            if (lastMusicID != harmonyID) lastVariation = 1;

            // Wraps the alternation: a section ending in 2 gives 3, which becomes 1.
            if (lastVariation > 2) lastVariation = 1;

            // Saved for the next call's comparisons.
            lastMusicID = harmonyID;
            lastXpandDongState = xpandDong;

            harmonyID += (lastVariation + (xpandDong ? 2 : 0));
            return harmonyID;
        }

        /// <summary>
        /// Starts the mirage sound only if it has never played or its channel has finished, so
        /// repeated triggers do not stack copies.
        /// </summary>
        public static void tryPlayMiragem()
        {
            if(!miragemChannel.hasHandle())
            {
                miragemChannel = SoundManager.PlaySceneSoundFX("Miragem", false);
            }
            else
            {
                bool isPlaying = false;
                miragemChannel.isPlaying(out isPlaying);
                if(!isPlaying)
                {
                    miragemChannel = SoundManager.PlaySceneSoundFX("Miragem", false);
                }
            }
        }
    }
}

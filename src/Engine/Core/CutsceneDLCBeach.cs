/*
 * Plays the beach intro with the guard. The hero is locked, the guard speaks two lines and the
 * hero reacts. A language-dependent samba intro melody plays while a logo fades in and out in the
 * HUD. Finally the guard shows its summary. Apart from the guard's first stop, every event time is
 * shifted by the time left to the current harmony's end, as in the boss intros, so the script
 * follows the music. Local switches mark each stage of the guard talk.
 */
using System;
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
using MelneTia.Objects.NPCs;

namespace MelneTia.Engine.Core
{
    internal class CutsceneDLCBeach : Cutscene
    {
        Guard guard;
        Object2D logo;
        public CutsceneDLCBeach(Rectangle area, string name) : base(area, name)
        {
            ShowCinemaBars = false;
            Sandbox.Self.hero.LockHero();

            // Portuguese picks the Melodies folder; any other language uses MelodiesEN. The intro
            // melody is registered as "sambaintro" for the event at 22000.
            string languagePath = LanguageManager.GetCurrentLanguage() == "Portugues" ? "Content/Music/11/Act1/Melodies/" : "Content/Music/11/Act1/MelodiesEN/";
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sambaintro", languagePath + "Intro.ogg");
            // The first Guard in the scene is taken as the speaker.
            guard = Sandbox.Self.GetObjects<Guard>()[0];

            logo = new Object2D(Loader.LoadLanguageDependentTexture("Objects/logosamba", Loader.ContentGroup.LEVEL));
            logo.Position = new Vector2(0, 0);
            logo.alpha = 0;
            // Origin and position at 0,0 put the logo's top-left corner at the HUD's top-left. It
            // starts fully transparent.
            logo.setOrigin(0, 0);
            logo.Scale = new Vector2(1f, 1f);
            guard.Talk("NPC_Guard_Samba_1");

            SwitchManager.local.SetSwitch("CutsceneGuardDLC1Started", true);

            uint currentMusicPosition = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out currentMusicPosition, FMOD.TIMEUNIT.MS);
            // Time to the end of the current harmony. Duration 4000, entry_time 1000 and position
            // 2500 give 2500, and Abs keeps it non-negative.
            int startPositionCutscene = (int)(MusicManager.Self.currentHarmony.duration - (currentMusicPosition - MusicManager.Self.currentHarmony.entry_time));
            startPositionCutscene = Math.Abs(startPositionCutscene);
            // Too close to the boundary: the playing melody is stopped, the next event is started
            // and it is seeked to the same offset.
            if(startPositionCutscene < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)startPositionCutscene, FMOD.TIMEUNIT.MS);
            }

            AddEvent(() =>
            {
                // This stop is not shifted by the music offset, so the first line ends 2700 ms in,
                // whatever the music position.
                guard.StopTalking();
            }, 2700);
            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);

            }, startPositionCutscene + 500);


            AddEvent(() =>
            {
                hero.ChangeState("idle", false);
            }, startPositionCutscene + 5000);

            AddEvent(() =>
            {
                guard.Talk("NPC_Guard_Samba_2");
            }, startPositionCutscene + 9500);
            AddEvent(() =>
            {
                guard.StopTalking();
            }, startPositionCutscene + 11800);



            AddEvent(() =>
            {
                SwitchManager.local.SetSwitch("CutsceneGuardDLC2Started", true);
            }, startPositionCutscene + 10000);

            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);

            }, startPositionCutscene + 11000);


            AddEvent(() =>
            {
                hero.ChangeState("cutscene-sorrindo", false);

            }, startPositionCutscene + 14000);
            AddEvent(() =>
            {
                hero.ChangeState("idle_piscada", false);

            }, startPositionCutscene + 15000);
            AddEvent(() =>
            {
                guard.CloseTextBox();
            }, startPositionCutscene + 21000);

            // From 22000 to 25000 after the offset, each ShowLogo call moves alpha 2% of the way
            // to 1. This gives 0, 0.02, 0.0396 and so on, approaching 1 without reaching it. At
            // 22000 the samba intro also starts on the music voices group.
            AddEvent(ShowLogo, startPositionCutscene + 22000, startPositionCutscene + 25000);
            AddEvent(() =>
            {
                DisconectedMelodyEventManager.PlayDisconectedEvent("sambaintro", ChannelGroupManager.MusicVoices);
            }, startPositionCutscene + 22000);

            // Fades out twice as fast: each call keeps 96% of the alpha, so from 1 it goes 0.96,
            // 0.9216 and so on.
            AddEvent(HideLogo, startPositionCutscene + 28000, startPositionCutscene + 30000);

            AddEvent(() =>
            {
                guard.ShowSumario();
            }, startPositionCutscene + 30000);
        }


        void ShowLogo()
        {
            logo.alpha = MathHelper.Lerp(logo.alpha, 1, 0.02f);
        }

        void HideLogo()
        {
            logo.alpha = MathHelper.Lerp(logo.alpha, 0, 0.04f);
        }

        public override void DrawInHUD(SpriteBatch sb)
        {
            // The logo is drawn every HUD frame; before 22000 its alpha is still 0.
            logo.Draw(sb);
            base.DrawInHUD(sb);
        }

    }
}

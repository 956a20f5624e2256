/*
 * Scripts a prologue cutscene on a millisecond timeline. The constructor schedules hero poses,
 * princess walks, music, a subtitled video with fades, and a final save that sends play to world
 * 10, stage 1. It ends itself at once unless world 8 is beaten and the prologue is unwatched, or
 * IgnoreSkipCheck is set. While it runs, the camera follows a dummy kept midway between hero and
 * princess. Update advances the video and its subtitle clock only inside the video window, and
 * OnCutsceneEnd gives the camera back to the hero.
 */
using System;
using BmFont;
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using MelneTia.Objects.NPCs;
using MelneTia.src.Engine;

namespace MelneTia.Engine.Core
{
    internal class CutSceneVilaPrincesa : Cutscene
    {
        /// <summary>
        /// Timeline marks in milliseconds of cutscene time; events are scheduled at these marks or
        /// at fixed offsets from them.
        /// </summary>
        private int HeroiAcordouApatico = 5500;
        private int PrincesaAndaIrritada = 10700;
        private int PrincesaAnimacaoIrritada = 15800;
        private int HeroiApaticoDeNovo = 21400;
        private int PrincesaAndaLentamenteEVideo = 26570;
        private int TransicaoVideo = 31500;
        /// <summary>
        /// Left at 0, so the princess's Idle change and the hero's 200 ms RIGHT input happen at the
        /// very start.
        /// </summary>
        private int HeroiSePosiciona;
        private int InicioUpdateVideo = 32166, FimUpdateVideo = 144166;
        /// <summary>
        /// Not assigned in this class; it has to be set before InicioUpdateVideo, where Play is
        /// called on it.
        /// </summary>
        public static Video staticVideo;
        private int TransicaoOffVideo = 144166;
        private int ReposicionaPrincesa = 62166;
        int HeroiSurpreso = 144766;
        int PrincesaCaminha = 147766;
        int VamosPorEsseCaminho = 152866;
        int FimDaCutscene = 152866;
        private PrincesaVila _princesa;
        private Object2D _cameraDummy;
        private float _videoAlpha = 0f;
        private InvisibleWall _wall;
        private BlacksmithPlus _blacksmithPlus;
        VideoSubtitleManager _videoSubtitle;
        FontRenderer _subtitleFont;
        TimeSpan _videoTime;
        /// <summary>
        /// When true, the beaten/watched check is skipped and the cutscene plays whatever the save
        /// holds.
        /// </summary>
        public static bool IgnoreSkipCheck;

        public CutSceneVilaPrincesa(Rectangle area, String name) : base(area, name)
        {
            bool world8Beaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");
            bool watchedWorld10Prologue = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("watchedWorld10Prologue");
            // Looked up before the early return because OnCutsceneEnd still resets this object
            // when the cutscene skips itself.
            _blacksmithPlus = Sandbox.Self.GetObjectByName<BlacksmithPlus>("Whitesmith");
            if (!IgnoreSkipCheck)
            {
                if (watchedWorld10Prologue || !world8Beaten)
                {
                    // CutSceneManager sees this on its next Update, clears the cutscene and calls
                    // OnCutsceneEnd.
                    cutSceneEnded = true;
                    return;
                }
            }
            hero.ChangeState("idle");
            hero.Velocity.X = 0;
            // offset shifts only the marks listed below; ReposicionaPrincesa, TransicaoOffVideo
            // and the later marks keep their values.
            int offset = 0;
            _wall = Sandbox.Self.GetObjectByName<InvisibleWall>("CutWall");
            _wall.kill = true;
            HeroiSePosiciona += offset;
            HeroiAcordouApatico += offset;
            PrincesaAndaIrritada += offset;
            PrincesaAnimacaoIrritada += offset;
            HeroiApaticoDeNovo += offset;
            PrincesaAndaLentamenteEVideo += offset;
            TransicaoVideo += offset;
            InicioUpdateVideo += offset;
            FimUpdateVideo += offset;
            hero.ApplyGravity = true;
            _videoSubtitle = new VideoSubtitleManager("Prologo", "Content/Objects/Videos/Subtitles/");
            _subtitleFont = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0"));
            _videoTime = TimeSpan.FromMilliseconds(0);
            Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("cut1", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-1.ogg");
            SoundManager.CreateSound("prologoSound", "Content/Music/0/Act1/Prologo" + LanguageManager.GetCurrentLanguagePrefix() + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("cut2", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-2.ogg");
            // Holds the camera centered horizontally until OnCutsceneEnd clears the override.
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            _princesa = Sandbox.Self.GetObjectByName<PrincesaVila>("PrincesaVila");
            _cameraDummy = new Object2D();
            _blacksmithPlus.ChangeState("waiting");
            Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            // Placed once immediately so the first frame already frames both characters, then kept
            // there every update by the event below.
            PositionCameraDummy();
            AddEvent(delegate { PositionCameraDummy(); }, 0, FimDaCutscene);
            AddEvent(delegate
            {
                Engine.Music.MusicManager.Self.musicBaseChannel.stop();
                Engine.Music.DisconectedMelodyEventManager.PlayDisconectedEvent("cut1", ChannelGroupManager.SceneMusic);
                var melodyEvent = Engine.Music.MusicManager.Self.currentEvent;
                if (melodyEvent != null)
                    melodyEvent.melodyChannel.stop();
            }, offset);
            AddEvent(() => _princesa.ChangeState(Princesa.PrincesaStates.Idle), HeroiSePosiciona);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, HeroiSePosiciona, HeroiSePosiciona + 200));
            AddEvent(() => hero.ChangeState("cutscene-apatico"), HeroiAcordouApatico);
            AddEvent(() => hero.ChangeState("idle"), HeroiAcordouApatico + 2300);
            AddEvent(() => _princesa.TurnRight(), PrincesaAndaIrritada);
            AddEvent(() => _princesa.SpeedMode = Princesa.PrincesaSpeeds.NORMAL, PrincesaAndaIrritada);
            // The princess walks right through her virtual stick for 600 ms, then stops and turns
            // back left.
            AddEvent(MovePrincessToRight, PrincesaAndaIrritada);
            AddEvent(StopPrincess, PrincesaAndaIrritada + 600);
            AddEvent(_princesa.TurnLeft, PrincesaAndaIrritada + 600);
            AddEvent(() => _princesa.ChangeState(Princesa.PrincesaStates.Irritada), PrincesaAnimacaoIrritada);
            AddEvent(() => hero.ChangeState("cutscene-apatico"), HeroiApaticoDeNovo);
            AddEvent(() => _princesa.TurnLeft(), PrincesaAndaLentamenteEVideo);
            AddEvent(() => _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW, PrincesaAndaLentamenteEVideo);
            AddEvent(MovePrincessToLeft, PrincesaAndaLentamenteEVideo);
            AddEvent(StopPrincess, PrincesaAndaLentamenteEVideo + 2500);
            // Audio and video start together at InicioUpdateVideo, the same mark at which Update
            // begins advancing the video.
            AddEvent(delegate
            {
                SoundManager.PlaySound("prologoSound", false, ChannelGroupManager.SceneMusic);
                staticVideo.Play();
            }, InicioUpdateVideo);
            // The fade-in begins 666 ms before the video starts; at 0.03 per step, about 34 steps
            // take alpha from 0 to 1.
            AddEvent(delegate { _videoAlpha = _videoAlpha.StepTowards(1f, 0.03f); }, TransicaoVideo, TransicaoVideo + 700);
            // Runs while _videoAlpha is at 1, shifting the princess 75 pixels right and returning
            // the hero to idle.
            AddEvent(() => { _princesa.Position.X += 75; hero.ChangeState("idle"); }, ReposicionaPrincesa);
            // Fade-out starts at 144166, the mark where Update stops advancing the video; at 0.035
            // per step about 29 steps reach 0.
            AddEvent(delegate { _videoAlpha = _videoAlpha.StepTowards(0f, 0.035f); }, TransicaoOffVideo, TransicaoOffVideo + 700);
            AddEvent(delegate
            {
                hero.Velocity.Y = -2f;
                Engine.Music.DisconectedMelodyEventManager.PlayDisconectedEvent("cut2", ChannelGroupManager.SceneMusic);
            }, HeroiSurpreso);
            AddEvent(() => _princesa.TurnLeft(), PrincesaCaminha);
            AddEvent(() => _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW, PrincesaCaminha);
            AddEvent(MovePrincessToLeft, PrincesaCaminha);
            AddEvent(StopPrincess, PrincesaCaminha + 1000);
            AddEvent(() => _princesa.TurnRight(), VamosPorEsseCaminho);
            AddEvent(() => _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST, VamosPorEsseCaminho);
            AddEvent(MovePrincessToRight, VamosPorEsseCaminho);
            AddEvent(StopPrincess, VamosPorEsseCaminho + 2000);
            // RIGHT is held for 4000 ms while the princess runs right at FAST, ending when the
            // save-and-leave event fires.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, VamosPorEsseCaminho, VamosPorEsseCaminho + 4000));
            AddEvent(() =>
            {
                // Marks the prologue watched on the stage save, makes it the current save and
                // writes it, then requests a change to world 10, stage 1, checkpoint 0.
                hero.LockHero();
                Save.StageSave.saveInfo.globalSwitches.SetSwitch("watchedWorld10Prologue", true);
                Save.CurrentSave = Save.StageSave;
                Save.SaveGame();
                Sandbox.Self.StageEnded = true;
                Sandbox.Self.nextStage = 1;
                Sandbox.Self.nextWorld = 10;
                Sandbox.Self.checkPoint = 0;
                Sandbox.Self.changingStage = true;
                Sandbox.Self.drawAlpha = -6f;
            }, VamosPorEsseCaminho + 4000);
            AddEvent(() =>
            {
            }, FimDaCutscene);
        }
        void PositionCameraDummy() => _cameraDummy.Position = Vector2.Lerp(hero.Position, _princesa.Position, 0.5f);
        void MovePrincessToLeft() => _princesa.VirtualHorizontalAnalogicStickX = -1;
        void MovePrincessToRight() => _princesa.VirtualHorizontalAnalogicStickX = 1;
        void StopPrincess() => _princesa.VirtualHorizontalAnalogicStickX = 0;

        /// <summary>
        /// Hands control back: gravity on, hero idle, camera following the hero in FORWARD mode
        /// with the override cleared, and the switch heroiNaPorta set.
        /// </summary>
        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Sandbox.Self.cameraManager.linkedObject = hero;
            hero.ChangeState("Idle");
            _blacksmithPlus.ChangeState("idle");
            SwitchManager.local.SetSwitch("heroiNaPorta", true);
        }
        public override void Update(GameTime gameTime)
        {
            if (Menu.LoadVideo)
            {
                // The video and _videoTime advance only while Menu.LoadVideo is set and cutscene
                // time is in [InicioUpdateVideo, FimUpdateVideo); without LoadVideo the subtitle
                // clock stays at 0.
                if (cutsceneTime.TotalMilliseconds >= InicioUpdateVideo && cutsceneTime.TotalMilliseconds < FimUpdateVideo)
                {
                    staticVideo.Update(gameTime);
                    _videoTime += gameTime.ElapsedGameTime;
                }
            }
            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch sb)
        {
            if (Menu.LoadVideo)
                staticVideo.Draw(sb, _videoAlpha);
            // Subtitles are drawn whether or not the video is loaded, keyed to _videoTime.
            DrawSubtitle(sb, (int)_videoTime.TotalMilliseconds, _videoAlpha);
            base.Draw(sb);
        }
        public void DrawSubtitle(SpriteBatch spriteBatch, int videoTimeMS, float alphaControl = 1)
        {
            if (_videoSubtitle == null)
                return;
            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(317, 275), _subtitleFont, videoTimeMS);
        }
    }
}

using System;
using System.Linq;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Engine.Music;
using FMOD;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene102BolaGigante : Cutscene
    {
        int HeroiOlhandoPraPedrinha;
        int Sorrindo = 5500;
        int Piscadinha = 8620;
        int TremeTela = 11294;
        int BolaCai = 15294;
        int HeroiSuspreso = 16204;
        int FimDaCutscene = 17794;

        AztecRollingRock _roadoRollar;

        public CutScene102BolaGigante(Rectangle area, string name) : base(area, name)
        {
            ///ESSE TRECHO DE CODIGO EH PRA SINCRONIZAR A CUTSCENE COM A MUSICA
            uint CurrentMusicTime = 0;
            Music.MusicManager.Self.musicBaseChannel.getPosition(out CurrentMusicTime, TIMEUNIT.MS);
            int TimeFromBarEnd = (int)(MusicManager.Self.currentHarmony.duration - (CurrentMusicTime - MusicManager.Self.currentHarmony.entry_time));
            TimeFromBarEnd = Math.Abs(TimeFromBarEnd); //TIRA O SINAL CASO ELE TENHA PASSADO DE UM COMPASSO A MAIS OU A MENOS

            ///SE A DIFERENÇA DO TIEMPO DE DURAÇÃO DO COMPASSO PRO TEMPO ATUAL DA MUSICA FOR MENOR QUE O OFFSET DE VERIFICAÇÃO
            ///TROCA PRO PROXIMO COMPASSO, E AVANÇA A MELODIA PRO TEMPO QUE A CUTSCENE DEVERIA SEGUIR
            if (TimeFromBarEnd < MusicManager.Self.verificationOffset)
            {
                Music.MusicManager.Self.currentEvent.melodyChannel.stop();
                Music.MusicManager.Self.TryPlayNextEvent();
                Music.MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)TimeFromBarEnd, TIMEUNIT.MS);
            }

            ///OFFSETS APÓS O RESYNC (TIMEFROMBAREND CONTINUA DE ONDE PAROU)
            HeroiOlhandoPraPedrinha += TimeFromBarEnd;
            Sorrindo += TimeFromBarEnd;
            Piscadinha += TimeFromBarEnd;
            TremeTela += TimeFromBarEnd;
            BolaCai += TimeFromBarEnd;
            HeroiSuspreso += TimeFromBarEnd;
            FimDaCutscene += TimeFromBarEnd;

            Object2D dummy = new Object2D();
            Scenes.Sandbox.Self.AddObject(dummy);

            _roadoRollar = Scenes.Sandbox.Self.GetObjects<AztecRollingRock>().First();
            hero.ApplyGravity = true;
            hero.ChangeState("idle", false);
            hero.animation.flippedHorizontally = false;
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.BACKWARDS;

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0, 300));

            ///COLOCA COMANDOS NA CUTSCENE PARA ENTRAR NOS ESTADOS DAS POSES DO HEROI
            AddEvent(() => { hero.ChangeState("cutscene-sorrindo", true); }, Sorrindo);
            AddEvent(() => { hero.ChangeState("idle_piscada", false); }, Piscadinha);
            AddEvent(() => 
            {
                Scenes.Sandbox.Self.cameraManager.ShakeCamera(600, 2, false, false);
                MelneTia.Core.Controller.VibrateController(600);
            }, TremeTela);
            AddEvent(() => { hero.animation.flippedHorizontally = true; }, BolaCai - 1000);
            AddEvent(() => { _roadoRollar.Trigger(); }, BolaCai);
            AddEvent(() => { hero.ChangeState("assustado2", true); }, HeroiSuspreso);
            AddEvent(() => 
            {
                hero.animation.flippedHorizontally = false;
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
            }, FimDaCutscene);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;

        }
    }
}

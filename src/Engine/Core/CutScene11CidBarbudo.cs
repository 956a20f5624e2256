/*
 * Plays a one-time scene with Cid: if the "11_Cid" switch is set in the current or the stage save
 * it ends at once, otherwise it sets the switch in both. It then measures the time left to the end
 * of the current music bar, and may restart the melody to line up with it. Every event and command
 * time is shifted by that amount, so the hero's and Cid's poses keep the same spacing after the
 * resync.
 */
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Engine.Music;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using MelneTia.Core;
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class CutScene11CidBarbudo : Cutscene
    {
        int offset;

        Lever lever;
        CidBarbudo cid;

        public CutScene11CidBarbudo(Rectangle area, string name) : base(area, name)
        {
            // Both saves are checked and both are set below, so the scene plays once in either.
            bool switchCid = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("11_Cid").value;
            bool stageSwitch = Save.StageSave.saveInfo.globalSwitches.GetSwitch("11_Cid").value;
            
            if (switchCid || stageSwitch)
            {
                cutSceneEnded = true;
                return;
            }

            CurrentSave.saveInfo.globalSwitches.SetSwitch("11_Cid", true);
            StageSave.saveInfo.globalSwitches.SetSwitch("11_Cid", true);

            uint CurrentMusicTime = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out CurrentMusicTime, TIMEUNIT.MS);
            // Time remaining in the current harmony. Example: duration 4000, entry 10000 and
            // position 12500 give 4000 - 2500 = 1500; a position of 14600 gives -600, which
            // Math.Abs turns into 600.
            int TimeFromBarEnd = (int)(MusicManager.Self.currentHarmony.duration - (CurrentMusicTime - MusicManager.Self.currentHarmony.entry_time));
            TimeFromBarEnd = Math.Abs(TimeFromBarEnd); //TIRA O SINAL CASO ELE TENHA PASSADO DE UM COMPASSO A MAIS OU A MENOS

            ///SE A DIFERENÇA DO TIEMPO DE DURAÇÃO DO COMPASSO PRO TEMPO ATUAL DA MUSICA FOR MENOR QUE O OFFSET DE VERIFICAÇÃO
            ///TROCA PRO PROXIMO COMPASSO, E AVANÇA A MELODIA PRO TEMPO QUE A CUTSCENE DEVERIA SEGUIR
            if (TimeFromBarEnd < MusicManager.Self.verificationOffset)
            {
                // Close to the bar end, the melody is stopped, the next event starts, and its
                // melody is set TimeFromBarEnd ms in.
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)TimeFromBarEnd, TIMEUNIT.MS);
            }

            hero.Velocity.X = 0;
            
            cid = Scenes.Sandbox.Self.GetObjectByName<CidBarbudo>("Cid");

            // moveHero runs from 500 to 3500 ms after the bar-aligned start.
            AddEvent(moveHero , 500 + TimeFromBarEnd, 3500 + TimeFromBarEnd);
            AddEvent(() => { cid.ChangeState("wakingUp"); }, TimeFromBarEnd);
            AddEvent(() => { hero.ChangeState("victory", true); }, 6400 + TimeFromBarEnd);
            AddEvent(() => 
            {
                cid.ChangeState("talk");
                
            }, 8800 + TimeFromBarEnd);
            
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 12400 + TimeFromBarEnd);
            AddEvent(() => { cid.ChangeState("talk"); }, 12900 + TimeFromBarEnd);
            AddEvent(() => { cid.ChangeState("idleWokeUp"); }, 16562 + TimeFromBarEnd);

            AddEvent(() => { hero.ChangeState("confuso", true); }, 16000 + TimeFromBarEnd);
            AddEvent(() => { hero.ChangeState("idle_piscada", true); }, 29000 + TimeFromBarEnd);
            // The hero walks right from 33000 to 34000 ms, then is flipped at 34200 ms and
            // unflipped at 35000 ms.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 33000 + TimeFromBarEnd, 34000 + TimeFromBarEnd));
            AddEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 34200 + TimeFromBarEnd);
            AddEvent(() => { hero.animation.flip = SpriteEffects.None; }, 35000 + TimeFromBarEnd);
            AddEvent(() => { cid.ChangeState("idle"); }, 34200 + TimeFromBarEnd);
           
        }

        void moveHero()
        {
            // Adds a RIGHT command only while the hero is left of x 8400, so he stops there even
            // inside the event window.
            if (hero.Position.X < 8400) commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
        }
    }
}

/*
 * Intro to the SorcererBoss fight, played only when no checkpoint is set. The hero fades in from
 * door E, the door closes, and the boss changes state in steps while two pairs of torches light.
 * Both combo flags are forced on so the scripted dash and attack commands play as combos. The
 * flags' earlier values are kept in fields and put back in OnCutsceneEnd.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Scenes;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutScene73Beggining : Cutscene
    {
        CustomDoor door;
        SorcererBoss bruxo;

        /// <summary>
        /// These hold the combo flags as they were before the scene, so OnCutsceneEnd can restore
        /// them after the forced true values below.
        /// </summary>
        bool hasDoubleAttack;
        bool hasTripleAttack;
        public CutScene73Beggining(Rectangle area, string name) : base(area, name)
        {
            if(Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                return;
            }

            // The hero starts fully transparent. SairDaPorta raises the alpha to fade him in while
            // he plays walkingOut at the opened door.
            hero.animation.alpha = 0;
            hero.ChangeState("walkingOut");
            hero.Position.X +=16;
            door = Sandbox.Self.GetObjectByName<CustomDoor>("Door E");
            door.anim.SetAnimation("opening");
            Sandbox.Self.MoveObjectToLayer(door, 1);
            hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;
            Save.StageSave.saveInfo.hasCombo = true;
            Save.StageSave.saveInfo.hasSecondCombo = true;
            heroCanBlink = false;

            bruxo = Sandbox.Self.GetObjectByName<SorcererBoss>("SorcererBoss");

            eventList.Add(new CutsceneEvent(SairDaPorta,1500,5000));
            eventList.Add(new CutsceneEvent(delegate { door.anim.SetAnimation("closing"); }, 6000));
            eventList.Add(new CutsceneEvent(delegate { bruxo.ChangeState("introducao_abrindo_olhos", true); }, 7384));
            eventList.Add(new CutsceneEvent(delegate
            {
                Torch73 ta = Sandbox.Self.GetObjectByName<Torch73>("TorchStep1_a");
                Torch73 tb = Sandbox.Self.GetObjectByName<Torch73>("TorchStep1_b");
                ta.isLit = tb.isLit = true;
            }, 14769));
            eventList.Add(new CutsceneEvent(delegate
            {
                Torch73 ta = Sandbox.Self.GetObjectByName<Torch73>("TorchStep2_a");
                Torch73 tb = Sandbox.Self.GetObjectByName<Torch73>("TorchStep2_b");
                ta.isLit = tb.isLit = true;
            }, 22154));
            eventList.Add(new CutsceneEvent(delegate { bruxo.ChangeState("introducao_levantando", true); }, 15800));

            commandList.Add(new CutsceneCommand(Command.RIGHT, 7385, 7800));
            // The dash and attack at 13000 and 13100, and the three attacks 200 ms apart from
            // 21000 to 21400, all run with both combo flags on.
            commandList.Add(new CutsceneCommand(Command.DASH, 13000));
            commandList.Add(new CutsceneCommand(Command.ATTACK, 13100));
            commandList.Add(new CutsceneCommand(Command.ATTACK, 21000));
            commandList.Add(new CutsceneCommand(Command.ATTACK, 21200));
            commandList.Add(new CutsceneCommand(Command.ATTACK, 21400));

            eventList.Add(new CutsceneEvent(delegate { bruxo.ChangeState("introducao_3", true); }, 22155));
            eventList.Add(new CutsceneEvent(delegate { bruxo.ChangeState("introducao_5", true); }, 29540));
            eventList.Add(new CutsceneEvent(delegate { bruxo.ChangeState("idle", true); }, 34000));
        }

        void SairDaPorta()
        {
            // Alpha rises by 0.0073 per call, so going from 0 to 1 takes about 137 calls. It is
            // then clamped to 1 and the hero set to idle. Any later calls in the 1500 to 5000
            // window repeat that clamp and idle.
            hero.animation.alpha += 0.0073f;
            if (hero.animation.alpha >= 1)
            {
                hero.animation.alpha = 1;
                hero.ChangeState("idle");
            }
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            // These put back the flags recorded in the constructor, undoing the forced combos.
            Save.StageSave.saveInfo.hasCombo = hasDoubleAttack;
            Save.StageSave.saveInfo.hasSecondCombo = hasTripleAttack;
        }
    }
}

/*
 * Plays a scripted scene between the hero and a princess NPC by queuing timed actions and
 * simulated inputs in the constructor, then undoing its temporary changes in OnCutsceneEnd.
 * AddEvent schedules lambdas that switch animation states or steer the princess through a virtual
 * horizontal stick. The commandList entries drive the hero as if keys were pressed over a span of
 * time. Before anything is scheduled, the two combo flags are copied into fields and then forced
 * on, and OnCutsceneEnd writes the copies back. Past the first checkpoint the scene is skipped and
 * marked ended at once.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene101Beggining : Cutscene
    {
        #region Attributes

        /// <summary>
        /// Looked up before the checkpoint test, so it is set on both the skip path and the full
        /// path.
        /// </summary>
        Princesa _princesa;

        /// <summary>
        /// Combo flags as they were before the constructor forced them on; OnCutsceneEnd restores
        /// them from here.
        /// </summary>
        bool _hasDoubleAttack;
        bool _hasTripleAttack;

        /// <summary>
        /// Times for AddEvent and commands. Several later events repeat these values as literals,
        /// e.g. 10927 equals PrincesaCaminhaEsquerda and 39459 equals PrincesaViraPraEsquerda.
        /// </summary>
        const int HeroiSeAproxima = 200;
        const int HeroiComRaiva = 8927;

        const int PrincesaCaminhaEsquerda = 10927;

        const int HeroiMostraProQueVeio = 17804;

        const int HeroiSeAproxima2ARevolta = 22098;

        const int PrincesaImpressionada = 26182;
        const int PrincesaIrritadaPraDireita = 27382;

        const int PrincesaCaminhaLentamentePraEsquerda = 35109;

        const int PrincesaViraPraEsquerda = 39459;
        const int PrincesaVaiEmbora = 41699;

        const int HeroiPassinho1 = 44556;
        const int HeroiPassinho2 = 45436;
        const int HeroiPassinho3 = 46296;

        const int MaisQueApressada = 47136;

        const int FimDaCutscene = 48906;
        #endregion

        public CutScene101Beggining(Rectangle area, string name) : base(area, name)
        {
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaBeggining");
            _hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            _hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;
            
            // Skip path: with a checkpoint above zero the scene is flagged ended, its switch is
            // cleared and Wall2 is triggered. No events are queued and the combo flags are left as
            // they were.
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                SwitchManager.local.SetSwitch(name, false);
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            var markers = Sandbox.Self.GetObjects<CustomMarker>();

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = true;
            Sandbox.Self.cameraManager.overrideHorizontalState = MelneTia.Objects.CameraManager.HorizontalState.BACKWARDS;

            // Forced on only after the originals were copied above; moving these lines earlier
            // would make OnCutsceneEnd restore true instead of the saved values.
            Save.StageSave.saveInfo.hasCombo = true;
            Save.StageSave.saveInfo.hasSecondCombo = true;

            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Idle); }, 0);

            // Hero walks left from 700 to 1200.
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0 + 700, 500 + 700));

            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.IdleFront); }, 4300);
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Idle); }, 7200 + 1000);


            AddEvent(() => { hero.ChangeState("cutscene-raiva", false); hero.Velocity.X = 0; }, HeroiComRaiva + 400);
            AddEvent(() => { hero.ChangeState("idle", false); hero.Velocity.X = 0; }, PrincesaCaminhaEsquerda);

            // Princess walks left from 11227 to 11627 and turns right as she stops. She then walks
            // right from 14297 (10927 + 300 + 3070) to 14497 (10927 + 700 + 2870), a 200-long
            // step.
            AddEvent(() => MovePrincessToLeft(), 10927 + 300);
            AddEvent(() => StopPrincess(), 10927 + 700);
            AddEvent(() => { _princesa.TurnRight(); }, 10927 + 700);

            AddEvent(() => MovePrincessToRight(), 10927 + 300 + 3070);
            AddEvent(() => StopPrincess(), 10927 + 700 + 2870);

            AddEvent(() => { hero.ChangeState("victory", true); }, HeroiMostraProQueVeio);
            AddEvent(() => { hero.ChangeState("idle", true); },  HeroiMostraProQueVeio + 450);
            // Two ATTACK inputs 150 apart, the first at 18254, the same moment the hero returns to
            // idle.
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeroiMostraProQueVeio + 450));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, HeroiMostraProQueVeio + 600));
            // Hero faces the other way from 18804 to 19304, which covers the second pair of ATTACK
            // inputs at 18804 and 18954.
            AddEvent(() => {hero.animation.flippedHorizontally = false; }, 18804);
            
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 18804));
            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 18954));
            AddEvent(() => { hero.animation.flippedHorizontally = true; } , 19304);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 22098, 22098 + 300));
            AddEvent(() => { hero.ChangeState("idle_piscada", true); }, HeroiSeAproxima2ARevolta + 2200);


            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Espanto); }, PrincesaImpressionada + 540);
            AddEvent(() => MovePrincessToRight(), PrincesaIrritadaPraDireita);
            AddEvent(() => StopPrincess(), 27682);
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Irritada); }, 29582);
            AddEvent(() => { hero.ChangeState("confuso", true); }, 30182);
            AddEvent(() => { _princesa.ChangeState(Princesa.PrincesaStates.Idle); }, 33382);
            AddEvent(() => { hero.ChangeState("cabisbaixo_parado", true); }, 33582);

            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.SLOW; },PrincesaCaminhaLentamentePraEsquerda);
            AddEvent(() => MovePrincessToLeft(), PrincesaCaminhaLentamentePraEsquerda);
            AddEvent(() => { hero.ChangeState("idle", true); }, 35409);

            AddEvent(() => StopPrincess(), 35909);

            AddEvent(() => { _princesa.TurnRight(); }, 39459);

            // Speed switches to FAST 50 before the leftward walk at 41699, and the jump follows at
            // 41849.
            AddEvent(() => { _princesa.SpeedMode = Princesa.PrincesaSpeeds.FAST; }, 41649);


            AddEvent(() => MovePrincessToLeft(), PrincesaVaiEmbora);
            AddEvent(() => { _princesa.Jump(0f); }, 41649 + 200);

            // Three short steps left, each 150 long.
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, HeroiPassinho1, 44556 + 150));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, HeroiPassinho2, 45436 + 150));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, HeroiPassinho3, 46296 + 150));


            AddEvent(() =>
            {
                hero.ChangeState("idle_batendo_pe", false);
                // The frame is set in the same event, after ChangeState, so the new state's
                // animation is shown from frame 10.
                hero.animation.currentFrame = 10;
            }, MaisQueApressada);

            AddEvent(() =>
            {
            }, FimDaCutscene);
        }

        #region Methods



        void MovePrincessToLeft() => _princesa.VirtualHorizontalAnalogicStickX = -1f;

        void MovePrincessToRight() => _princesa.VirtualHorizontalAnalogicStickX = 1f;

        void StopPrincess() => _princesa.VirtualHorizontalAnalogicStickX = 0;

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);


            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            // Restores the combo flags copied in the constructor, replacing the forced true
            // values.
            Save.StageSave.saveInfo.hasCombo = _hasDoubleAttack;
            Save.StageSave.saveInfo.hasSecondCombo = _hasTripleAttack;

            // The camera keeps BACKWARDS, the state the override held during the scene, and the
            // override is then cleared.
            Sandbox.Self.cameraManager.horizontalState = MelneTia.Objects.CameraManager.HorizontalState.BACKWARDS;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;

            _princesa.kill = true;
        }

        #endregion
    }
}

/*
 * Runs a repeating test of the princess NPC's animations and facing. It uses the same checkpoint
 * skip and combo-flag save and restore as the opening scene. The constructor queues 80 animation
 * events and 80 turn events, and OnCutsceneEnd returns the hero to idle, triggers Wall2 and writes
 * the saved flags back.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene101TestePrincesa : Cutscene
    {
        #region Attributes

        Princesa _princesa;

        bool _hasDoubleAttack;
        bool _hasTripleAttack;

        #endregion

        public CutScene101TestePrincesa(Rectangle area, string name) : base(area, name)
        {
            _hasDoubleAttack = Save.StageSave.saveInfo.hasCombo;
            _hasTripleAttack = Save.StageSave.saveInfo.hasSecondCombo;
            // The princess is looked up only after this test, so on the skip path _princesa stays
            // null. OnCutsceneEnd does not use it.
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaBeggining");

            var markers = Sandbox.Self.GetObjects<CustomMarker>();

            hero.ApplyGravity = true;
            hero.animation.flippedHorizontally = true;
            Sandbox.Self.cameraManager.overrideHorizontalState = MelneTia.Objects.CameraManager.HorizontalState.BACKWARDS;

            // Idle at i*2000 and Attack 1000 later, for i from 0 to 39, so the last Attack falls
            // at 79000. The lambdas read the field, not i.
            for (int i = 0; i < 40; i++)
            {
                AddEvent(() => { _princesa._animation.SetAnimation("Idle", false); }, i * 2000);
                AddEvent(() => { _princesa._animation.SetAnimation("Attack", false); }, 1000 + i * 2000);
               

            }

            // Faces right at i*5000 and left 1000 later. The last turn falls at 196000, well after
            // the animation loop ends.
            for (int i = 0; i < 40; i++)
            {
                
                AddEvent(() => { _princesa.TurnRight(); }, i * 5000);
                AddEvent(() => { _princesa.TurnLeft(); }, 1000 + i * 5000);
            }


           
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
            // Writes back the flags copied in the constructor; nothing in this scene changes them.
            Save.StageSave.saveInfo.hasCombo = _hasDoubleAttack;
            Save.StageSave.saveInfo.hasSecondCombo = _hasTripleAttack;
        }

        #endregion
    }
}

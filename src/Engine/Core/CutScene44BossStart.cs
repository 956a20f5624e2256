/*
 * Starts the scorpion boss fight. The hero drops in from 530 units up, a fall sound plays at 500
 * ms, and short LEFT and RIGHT inputs follow. At 3000 ms the camera shakes, the controller
 * vibrates and the first ScorpionBoss in the scene is triggered. Update pans the camera left of
 * the hero between 1000 and 6000 ms and back afterwards. On end the cut_end switch is set, the
 * camera override is dropped, the camera follows the boss's dummyObject, and Wall3 is triggered.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene44BossStart : Cutscene
    {
        float cameraOffset, baseCameraOffset;
        bool getGley;

        Switch cutsceneEndedSwitch;

        public CutScene44BossStart(Rectangle area, string name) : base(area, name)
        {

            SoundManager.CreateSound("Heroi caindo 31", "Content/Sound/Level 3/Heroi caindo 31.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            hero.Position.Y -= 530;
            

            eventList.Add(new CutsceneEvent(() => { SoundManager.PlaySceneSoundFX("Heroi caindo 31", false); }, 500));
            eventList.Add(new CutsceneEvent(TriggerBoss, 3000));
            eventList.Add(new CutsceneEvent(() => { }, 10000 ));

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 2000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 4400));

            AddEvent(() => { hero.ChangeState("assustado_nave", false); }, 6300 );
            AddEvent(() => { hero.ChangeState("assustado_nave", false); }, 6800 );

            AddEvent(() => { hero.ChangeState("idle", false); }, 9300 );

            cutsceneEndedSwitch = SwitchManager.local.GetSwitch("cut_end");
        }

        void TriggerBoss()
        {
            Sandbox.Self.cameraManager.ShakeCamera(350, 1, false, false);
            Controller.VibrateController(350);
            // Takes element 0, so at least one ScorpionBoss must be in the scene, both here and in
            // OnCutsceneEnd.
            Sandbox.Self.GetObjects<ScorpionBoss>()[0].Trigger();
        }

        public override void Update(GameTime gameTime)
        {
            if (cutsceneTime.TotalMilliseconds > 1000 && cutsceneTime.TotalMilliseconds < 6000)
            {
                if(!getGley)
                {
                    // Captured once, on the first frame past 1000 ms, so the pan starts from the
                    // camera manager's current gleyOffset.
                    cameraOffset = baseCameraOffset = Sandbox.Self.cameraManager.gleyOffset;
                    getGley = true;
                }
                // Moves cameraOffset toward -300 with StepTowards and places the camera at the
                // hero's position plus that horizontal offset.
                cameraOffset = cameraOffset.StepTowards(-300, 4);
                Sandbox.Self.camera.OverridePosition(hero.Position + new Vector2(cameraOffset, 0));
            }
            if (cutsceneTime.TotalMilliseconds > 6000)
            {
                // After 6000 ms the offset heads back toward 0 the same way, until OnCutsceneEnd
                // clears isOverrided.
                cameraOffset = cameraOffset.StepTowards(0, 4);
                Sandbox.Self.camera.OverridePosition(hero.Position + new Vector2(cameraOffset, 0));
            }
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            cutsceneEndedSwitch.value = true;
            Sandbox.Self.camera.isOverrided = false;
            Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.GetObjects<ScorpionBoss>()[0].dummyObject;

            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall3").Trigger();

            base.OnCutsceneEnd();
        }
    }
}

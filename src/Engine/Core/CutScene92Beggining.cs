/*
 * Opening walk with a camera pan. Unless a checkpoint has been reached, the camera is forced to
 * (1136, 3728) and the cutCanOpenPorta switch is set at 3 s. Between 5 and 10 s the camera slides
 * to (248, 3748). The hero walks right and stops in "assustado2", each cue 4000 ms later than in
 * the other opening. When the scene ends, camera control is handed back and Wall2 is triggered.
 */
using Microsoft.Xna.Framework;
using MelneTia.Objects;

namespace MelneTia.Engine.Core
{
    class CutScene92Beggining : Cutscene
    {
        Vector2 finalCameraPos;
        Vector2 initialCameraPos;
        float cameraProgress;

        public CutScene92Beggining(Rectangle area, string name)
            : base(area, name)
        {
            // Past a checkpoint the pan is skipped entirely, but Wall2 is still triggered, as it
            // is at the normal end.
            if (Scenes.Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("Wall2").Trigger();
                return;
            }


            initialCameraPos = new Vector2(1136, 3728);
            finalCameraPos = new Vector2(248f, 3748f);
            cameraProgress = 0;

            // The camera stays centered and pinned to the pan origin until OnCutsceneEnd clears
            // both overrides.
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            Scenes.Sandbox.Self.camera.OverridePosition(initialCameraPos);
            Scenes.Sandbox.Self.camera.HardsetPosition(initialCameraPos);

            hero.ApplyGravity = true;
            hero.Position.X -= 370;
            hero.Velocity = Microsoft.Xna.Framework.Vector2.Zero;

            commandList.Add(new CutsceneCommand(MelneTia.Core.KeyAction.Command.RIGHT, 3985 + 4000, 7185 + 4000));
            AddEvent(() =>
            {
                hero.ChangeState("assustado2", false);
                hero.Velocity.X = 0;
            }, 7185 + 4000);

            AddEvent(() =>
            {
                SwitchManager.local.SetSwitch("cutCanOpenPorta", true);
            }, 3000);

            AddEvent(ControlCamera, 5000, 10000);

            AddEvent(() =>
            {
            }, 8200 + 4000);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        void ControlCamera()
        {
            // cameraProgress moves toward 1 in steps of 0.004 and serves as the lerp weight.
            // Example: at 0.5 the camera sits at (692, 3738).
            cameraProgress = ExtensionMethods.StepTowards(cameraProgress, 1, 0.004f);
            Scenes.Sandbox.Self.camera.OverridePosition(Vector2.Lerp(initialCameraPos, finalCameraPos, cameraProgress));
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("idle", true);
            Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("Wall2").Trigger();
            // Clearing the horizontal override and isOverrided returns the camera to its normal
            // control.
            Scenes.Sandbox.Self.cameraManager.overrideHorizontalState = null;
            Scenes.Sandbox.Self.camera.isOverrided = false;
        }
    }
}

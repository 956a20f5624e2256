/*
 * Opens the stage with the hero dropping in from 1000 above in the "caindo_de_alto" state, without
 * cinema bars. The falling sound plays at 1000, and an empty event at 5000 is the latest entry.
 * The sound is created before the checkpoint check, so it exists even when a checkpoint above 0
 * skips the scene.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Core;

namespace MelneTia.Engine.Core
{
    class CutScene31BegginingFalling : Cutscene
    {
        public CutScene31BegginingFalling(Rectangle area, string name) : base(area, name)
        {
            SoundManager.CreateSound("Heroi caindo 31", @"Content/Sound/Level 3/Heroi caindo 31.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                return;
            }
            hero.Position.Y -= 1000f;
            hero.ChangeState("caindo_de_alto",false);
            ShowCinemaBars = false;

            eventList.Add(new CutsceneEvent(() =>
            {
                SoundManager.PlaySceneSoundFX("Heroi caindo 31",false);
            }, 1000));
            eventList.Add(new CutsceneEvent(()=> { }, 5000));
        }
        /// <summary>
        /// Pins both the camera and its target at (426, 425) each time this runs, so the camera
        /// manager cannot pull the view toward the hero; OnCutsceneEnd releases the override.
        /// </summary>
        public override void PostUpdate()
        {
            Sandbox.Self.camera.OverridePosition(new Vector2(426, 425));
            Sandbox.Self.cameraManager.cameraTargetPosition = new Vector2(426,425);
            base.PostUpdate();
        }
        public override void OnCutsceneEnd()
        {
            Sandbox.Self.camera.isOverrided = false;
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall3").Trigger();
            hero.ChangeState("idle", false);
            base.OnCutsceneEnd();
        }
    }
}

/*
 * Drops the hero from high above into the stage on a fresh start. The constructor places the
 * camera and lifts the hero 2000 units up in the caindo_de_alto state. The Caindo event then
 * checks on each call whether the hero's collision bounds touch the cutscene area and plays the
 * landing once. Wall2 is triggered when the cutscene ends, or at once when a checkpoint was
 * reached and everything is skipped.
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
    class CutScene43Beggining : Cutscene
    {
        bool caiu;

        public CutScene43Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
                return;
            }

            SoundManager.CreateSound("Heroi caindo 43", "Content/Sound/Level 4/Heroi caindo 43.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // With tweenFactor 1, HardsetPosition puts the camera straight at its start point;
            // Caindo later lowers tweenFactor to 0.045.
            Sandbox.Self.camera.tweenFactor = 1;
            Sandbox.Self.cameraManager.gleyOffset = 90;
            Sandbox.Self.cameraManager.storedGley = 90;
            Sandbox.Self.camera.HardsetPosition(new Vector2(458, 180));

            hero.Position.Y -= 2000;
            hero.ChangeState("caindo_de_alto", false);

            ShowCinemaBars = false;
            eventList.Add(new CutsceneEvent(() => { SoundManager.PlaySceneSoundFX("Heroi caindo 43", false); }, 2600));

            eventList.Add(new CutsceneEvent(Caindo, 500, 6000));
        }

        void Caindo()
        {
            Sandbox.Self.camera.tweenFactor = 0.045f;

            // caiu makes the landing branch run once, even though the hero keeps touching the area
            // on later calls.
            if (!caiu && hero.collisionBounds.Intersects(area))
            {
                caiu = true;
                hero.ChangeState("aterrisagem", false);
                Sandbox.Self.cameraManager.ShakeCamera(12, 2, false, false);
                Controller.VibrateController(10);

                Sandsplash sandsplash = new Sandsplash();
                sandsplash.animation.origin = new Vector2(0, 14);
                // The splash sits on the area's bottom edge, 3 units right of the hero's X, and is
                // then moved to layer 4.
                sandsplash.Position = new Vector2(hero.Position.X, area.Bottom);
                sandsplash.Position.X += 3;
                Sandbox.Self.AddObject(sandsplash);
                Sandbox.Self.MoveObjectToLayer(sandsplash, 4);
            }
        }

        public override void OnCutsceneEnd()
        {
            Sandbox.Self.GetObjectByName<InvisibleWall>("Wall2").Trigger();
            base.OnCutsceneEnd();
        }
    }
}

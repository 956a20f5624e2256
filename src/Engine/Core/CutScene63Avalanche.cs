/*
 * Shows an avalanche. The camera shakes, the hero steps left, and the camera pans from a point
 * near the hero up and to the left. An Avalanche object is spawned at 7 s. At 12 s the camera
 * drops its override and follows the avalanche, and the hero turns right.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class Cutscene63Avalanche : Cutscene
    {
        private Vector2 initialCameraPosition;
        private Vector2 finalCameraPosition;
        private Avalanche av;

        public Cutscene63Avalanche(Rectangle area, string name)
            : base(area, name)
        {
            // The camera starts 90 units right of the hero at y 57 * 16 = 912. The end point is
            // 500 units left of and 200 units above the start.
            initialCameraPosition = new Vector2(hero.Position.X, 57 * 16) + new Vector2(45 * 2, 0);
            finalCameraPosition = initialCameraPosition + new Vector2(-500, -200);

            AddEvent(ShakeCamera, 1500);
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 2000));
            AddEvent(ClimbMountain, 3500, 6500);
            AddEvent(ReleaseAvalanche, 7000);
            AddEvent(LockOnAvalanche, 12000);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 13000));
            AddEvent(ReleasePlayer, 16000);
        }

        private void ShakeCamera()
        {
            Sandbox.Self.cameraManager.ShakeCamera(600, 1f);
            MelneTia.Core.Controller.VibrateController(600);
        }

        private void ClimbMountain()
        {
            // The weight runs from 1 at 3500 ms to 0 at 6500 ms, so the camera moves from the
            // start point to the end point. At 5000 ms it sits at the start plus (-250, -100).
            Vector2 mountainPos = Vector2.Lerp(finalCameraPosition, initialCameraPosition, (6500 - (float)cutsceneTime.TotalMilliseconds) / 3000);
            Sandbox.Self.camera.OverridePosition(mountainPos);
        }

        private void ReleaseAvalanche()
        {
            av = new Avalanche("AvalanchePath", new Vector2(4876f, 31f * 16));
            av.Initialize();
            Sandbox.Self.AddObject(av);
        }

        /// <summary>
        /// Relies on ReleaseAvalanche having run at 7000 ms to set av.
        /// </summary>
        private void LockOnAvalanche()
        {
            Sandbox.Self.camera.isOverrided = false;
            Sandbox.Self.cameraManager.linkedObject = av.dummy;
        }

        private void ReleasePlayer()
        {

        }

        public override void VerifyCutsceneEnd()
        {
            base.VerifyCutsceneEnd();
        }
    }
}

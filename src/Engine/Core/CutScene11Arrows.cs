/*
 * Walks the hero into place, pans the camera ahead of him, and holds DEFEND with a tooltip. If he
 * faces left, he gets a RIGHT tap at 0 ms, and if he is left of x 5240, a RIGHT walk from 1 to 280
 * ms. Between 1000 and 2400 ms the camera offset eases from the current gley offset to 235, and
 * between 5000 and 6000 ms back to 90. The tooltip and DEFEND start at 4500 ms, and the
 * "cutSceneArrows" switch is cleared after 4000 ms.
 */
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using System.Diagnostics;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class CutScene11Arrows : Cutscene
    {
        float cameraOffset;
        float baseCameraOffset;
        bool getGley;
        TooltipBalloon tooltip;

        Switch cutSceneArrows;

        public CutScene11Arrows(Rectangle area, string name) : base(area, name)
        {
            cutSceneArrows = SwitchManager.local.GetSwitch("cutSceneArrows");

            if (hero.animation.flip == SpriteEffects.FlipHorizontally)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
            if (hero.Position.X < 5240)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 1, 280));
            }
            eventList.Add(new CutsceneEvent(AddTooltip, 4500));
            commandList.Add(new CutsceneCommand(KeyAction.Command.DEFEND, 4500, 9000));
        }

        void AddTooltip()
        {
            tooltip = new TooltipBalloon(Scenes.Sandbox.Self.hero, KeyAction.Command.DEFEND, false);
            Scenes.Sandbox.Self.AddObject(tooltip);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (cutsceneTime.TotalMilliseconds > 1000 && cutsceneTime.TotalMilliseconds < 2400)
            {
                if (!getGley)
                {
                    // Captures the camera's gley offset once, on the first frame of the window, as
                    // the pan's start.
                    cameraOffset = baseCameraOffset = Scenes.Sandbox.Self.cameraManager.gleyOffset;
                    getGley = true;
                }

                // Example: with a base of 100, at 1700 ms the factor is 700 / 1400 = 0.5, giving
                // an offset of 167.5.
                cameraOffset = MathHelper.Lerp(baseCameraOffset, 235, (float)(cutsceneTime.TotalMilliseconds - 1000) / 1400);
                Scenes.Sandbox.Self.camera.OverridePosition(hero.Position + new Vector2(cameraOffset, 0));
            }
            if (cutsceneTime.TotalMilliseconds > 5000 && cutsceneTime.TotalMilliseconds < 6000)
            {

                cameraOffset = MathHelper.Lerp(235, 90, (float)(cutsceneTime.TotalMilliseconds - 5000) / 1000);
                Scenes.Sandbox.Self.camera.OverridePosition(hero.Position + new Vector2(cameraOffset, 0));
            }

            if (cutsceneTime.TotalMilliseconds > 4000)
            {
                // Reassigned on every update after 4000 ms.
                cutSceneArrows.value = false;
            }
        }

        public override void OnCutsceneEnd()
        {
            // Removes the tooltip and releases the camera override set during the pans.
            tooltip.kill = true;
            Scenes.Sandbox.Self.camera.isOverrided = false;
            base.OnCutsceneEnd();
        }
    }
}

/*
 * Holds the hero in place at the stone marker, facing unflipped, while the rolling rock is near
 * its turn, then flips the hero when the cutscene ends. HoldHero is the only event: each call adds
 * a 50 ms DOWN command starting at the current cutscene time and moves its own event's final time
 * to that same end. When the rock's FramesAfterTurn reaches 20, or no rock named "ROCK" exists,
 * the cutscene ends.
 */
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Engine.Core
{
    class Cutscene102AvoidingStone : Cutscene
    {
        CutsceneEvent _holdingCutsceneEvent;
        AztecRollingRock _aztecRock;
        /// <summary>
        /// Default spot, used only when no "AvoidingStonePos" marker is found.
        /// </summary>
        Vector2 _avoidingStonePos = new Vector2(6032f, 3872f);

        public Cutscene102AvoidingStone(Rectangle area, string name) : base(area, name)
        {
            ShowCinemaBars = false;

            var markerRef = Scenes.Sandbox.Self.GetObjectByName<CustomMarker>("AvoidingStonePos");
            _aztecRock = Scenes.Sandbox.Self.GetObjectByName<AztecRollingRock>("ROCK");
            // Without the rock the cutscene ends at once, and HoldHero returns early instead of
            // reading a null rock.
            if (_aztecRock == null)
            {
                cutSceneEnded = true;
            }

            if (markerRef != null)
            {
                _avoidingStonePos = markerRef.area.Center.ToVector2();
            }

            hero.animation.flippedHorizontally = false;
            hero.Position = _avoidingStonePos;

            // The initial 0–100 ms window is only a start; HoldHero keeps moving the final time
            // forward.
            _holdingCutsceneEvent = new CutsceneEvent(HoldHero, 0, 100);
            eventList.Add(_holdingCutsceneEvent);
        }

        public void HoldHero()
        {
            if (_aztecRock == null) return;

            if (_aztecRock.FramesAfterTurn < 20)
            {
                int currentTimeMS = (int)(cutsceneTime.TotalMilliseconds);
                // Example: at 1230 ms this adds DOWN from 1230 to 1280 ms and sets the event's
                // final time to 1280.
                commandList.Add(new CutsceneCommand(KeyAction.Command.DOWN, currentTimeMS, currentTimeMS + 50));
                _holdingCutsceneEvent.SetFinalTime(currentTimeMS + 50);
            }
            else
            {
                cutSceneEnded = true;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            base.OnCutsceneEnd();
            // Reverses the unflipped facing set in the constructor.
            hero.animation.flippedHorizontally = true;
        }
    }
}

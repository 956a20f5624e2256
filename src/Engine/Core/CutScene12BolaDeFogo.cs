/*
 * Plays the fire-ball chest cutscene once per stage save. It is skipped when the
 * "F1A2_fireballChest" switch is set. Otherwise the constructor places the hero and measures how
 * much of the current music harmony is left. It then shifts the schedule of events and input
 * commands by that amount. The scheduled steps walk the hero to the chest and open it through
 * PositionHero, step back, set the "fireballObtainable" switch and walk right while the camera
 * changes mode. Last, ATTACK is held while the special tooltip is started, and OnCutsceneEnd gives
 * the hero gravity back.
 */
using System;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene12BolaDeFogo : Cutscene
    {
        TooltipBalloon tooltip;
        SpecialChest _specialChest;
        public CutScene12BolaDeFogo(Rectangle area, string name) : base(area, name)
        {
            if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("F1A2_fireballChest").value)
            {
                _specialChest = Sandbox.Self.GetObjectByName<SpecialChest>("SpecialChestFB");
                hero.Velocity = Vector2.Zero;

                uint pos = 0;
                Music.MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
                // Offset is the harmony time still to play: duration minus the time since the
                // harmony's entry. For example, duration 8000, channel at 5000 and entry at 2000
                // give 8000 - 3000 = 5000 ms. With a verificationOffset of 100 the next line makes
                // it 5100, so the walk to the chest runs from 5100 to 10100.
                int offset = (int)(Music.MusicManager.Self.currentHarmony.duration - (pos - Music.MusicManager.Self.currentHarmony.entry_time));
                offset = Math.Abs(offset) + (int)Music.MusicManager.Self.verificationOffset;
                if (offset < Music.MusicManager.Self.verificationOffset)
                {
                    // When this branch runs, the current melody is stopped, the next event is
                    // played and seeked to the offset; nothing changes if the current event is
                    // already "Item".
                    if (Music.MusicManager.Self.currentEvent?.name != "Item")
                    {
                        Music.MusicManager.Self.currentEvent?.melodyChannel.stop();
                        Music.MusicManager.Self.TryPlayNextEvent();
                        Music.MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                    }

                }
                // Fixed start X, so the LEFT and RIGHT windows and the walk to the chest all begin
                // from a known place.
                Sandbox.Self.hero.Position.X = 4072;

                eventList.Add(new CutsceneEvent(() =>
                {
                    Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.CENTERED;
                }, offset));

                // Runs from 0 to 200, ahead of every step that is shifted by the offset.
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0, 200));

                AddEvent(() =>
                {
                    // Called again through the window up to 5000 + offset; each call queues one
                    // step, so the hero walks to the chest and then attacks to open it.
                    PositionHero(_specialChest.collisionBounds.Center.X, openChest: true, chest: _specialChest);
                }, offset, 5000 + offset);

                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 5800 + offset, 6400 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 6500 + offset));

                eventList.Add(new CutsceneEvent(() =>
                {
                    SwitchManager.local.SetSwitch("fireballObtainable", true);
                }, 11000 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 11000 + offset, 15450 + offset));

                eventList.Add(new CutsceneEvent(() =>
                {
                    Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
                }, 15400 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 18000 + offset, 21500 + offset));
                eventList.Add(new CutsceneEvent(AddTooltip, 18000 + offset));
            }
        }

        /// <summary>
        /// Queues one input step toward finalPositionX: a LEFT or RIGHT starting at 0 while farther
        /// than minDistanceToDestination. Once close, it queues ATTACK if openChest is set and the
        /// chest is not yet opening or open. chest must be non-null whenever openChest is true.
        /// Example: hero at 4072, chest centre 4000, so distance 72 &gt; 10 with the hero on the
        /// right, which gives LEFT.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool openChest = false, SpecialChest chest = null)
        {
            var distance = MathHelper.Distance(hero.Position.X,finalPositionX);
            if (distance > minDistanceToDestination)
            {
                KeyAction.Command command = hero.Position.X > finalPositionX ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(command, 0));
            }
            else
            {
                if (openChest && !chest.OpeningOrOpen)
                {
                    commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 0));
                }
            }
        }

        void AddTooltip()
        {
            Sandbox.Self.GetObjectByName<SpecialTooltip>("SpecialTooltip").StartFromCutscene();
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
        }
    }
}

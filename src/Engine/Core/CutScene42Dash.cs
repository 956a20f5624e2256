/*
 * Shows the dash through a scripted demo timed to the music. A dash tooltip over the hero is
 * always created transparent and added to the scene. When F4A2_dashScroll is not set in the stage
 * save, the constructor syncs to the current harmony and schedules walk, attack, dash and jump
 * commands plus tooltip fade events, ending in a victory state. Update refills the hero's energy
 * to maximum every frame, and OnCutsceneEnd turns gravity back on and kills the tooltip.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Engine.Core
{
    class CutScene42Dash : Cutscene
    {
        TooltipBalloon tooltip;

        public CutScene42Dash(Rectangle area, string name) : base(area, name)
        {
            // Created before the switch check, so tooltip is set for AddTooltip, RemoveTooltip,
            // Update and OnCutsceneEnd even when no demo is scheduled.
            tooltip = new TooltipBalloon(Sandbox.Self.hero, KeyAction.Command.DASH, false);
            tooltip.alpha = 0;
            Sandbox.Self.AddObject(tooltip);

            if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("F4A2_dashScroll").value)
            {
                hero.Velocity = Vector2.Zero;

                #region Wait To Start Music
                uint pos = 0;
                MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
                // Milliseconds left in the current harmony. The absolute value plus
                // verificationOffset becomes the shift for each time below: 2500 left with
                // verificationOffset 100 gives 2600.
                int offset = (int)(MusicManager.Self.currentHarmony.duration - (pos - MusicManager.Self.currentHarmony.entry_time));
                offset = Math.Abs(offset) + (int)MusicManager.Self.verificationOffset;

                if (offset < MusicManager.Self.verificationOffset)
                {
                    // Unless the current music event is named Item, its melody stops, the next
                    // event starts, and its melody jumps to offset.
                    if (MusicManager.Self.currentEvent?.name != "Item")
                    {
                        MusicManager.Self.currentEvent?.melodyChannel.stop();
                        MusicManager.Self.TryPlayNextEvent();
                        MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                    }
                }
                MusicManager.Self.obrigarotyPlay.Clear();
                #endregion

                // Caminha para a direita no inicio da cutscene
                eventList.Add(new CutsceneEvent(() =>
                {
                    // From 5000 to 7000 plus offset, each call queues another RIGHT press while
                    // the hero is left of X 4310.
                    if (hero.Position.X < 4310)
                    {
                        commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
                    }
                },
                5000 + offset, 7000 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 8000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 8200 + offset, 8720 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 8740 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 11820 + offset, 12220 + offset));

                // Sets DashScrowObtainable on the local switches at 10800 plus offset, between the
                // opening walk and attack and the first tooltip window.
                eventList.Add(new CutsceneEvent(() => { SwitchManager.local.SetSwitch("DashScrowObtainable", true); }, 10800 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 12400 + offset, 16900 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 16920 + offset));

                // Cutscene
                eventList.Add(new CutsceneEvent(AddTooltip, 18000 + offset, 20000 + offset));

                // The first DASH comes 100 ms into the tooltip fade-in window of 18000 to 20000.
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 18100 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 19100 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 21100 + offset, 22000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 21900 + offset));

                // Fade-out starts at 22000, right after the jump and dash from 21100 to 22000.
                eventList.Add(new CutsceneEvent(RemoveTooltip, 22000 + offset, 24000 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 23000 + offset, 23750 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 23820 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 25500 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 25700 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 27000 + offset));
                // ATTACK is held from 27100 to 34600 while dashes, a short RIGHT and a jump are
                // layered over it.
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 27100 + offset, 34600 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 31000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 32000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 32600 + offset, 32700 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 34000 + offset, 35000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 34500 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 35500 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 37000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 38000 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 38900 + offset, 39000 + offset));

                eventList.Add(new CutsceneEvent(() => { hero.ChangeState("victory", true); }, 42000 + offset));
            }
        }

        /// <summary>
        /// Lerps 6% of the way toward 1.1 per call: from 0 it goes to 0.066, then 0.128. Aiming
        /// past 1 lets alpha actually cross 1 instead of only nearing it.
        /// </summary>
        void AddTooltip() { tooltip.alpha = MathHelper.Lerp(tooltip.alpha, 1.1f, .06f); }
        void RemoveTooltip()
        {
            // Mirror of AddTooltip, aiming at -0.1 so alpha falls through 0 rather than only
            // approaching it.
            tooltip.alpha = MathHelper.Lerp(tooltip.alpha, -0.1f, .06f);
        }

        public override void Update(GameTime gameTime)
        {
            tooltip?.Update(gameTime);
            // Energy is reset to maxEnergy every frame, before base.Update runs the scripted
            // commands.
            Sandbox.Self.hero.energy = Sandbox.Self.hero.maxEnergy;
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            tooltip.kill = true;
        }
    }
}

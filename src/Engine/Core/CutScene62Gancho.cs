/*
 * Scripts the hookshot tutorial, which is skipped once F6A2_hookshot is set in the stage save. It
 * walks the hero to x 1946, then to the chest SpecialChestHook, and attacks until the chest opens.
 * It then enables the local hookshotObtainable switch. The hookshot is demonstrated twice, with
 * HOOKSHOT, UP and LEFT held together while a HOOKSHOT tooltip over the hero fades in and out. The
 * tooltip is updated from this cutscene's Update and killed in OnCutsceneEnd.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Save;
using System;

namespace MelneTia.Engine.Core
{
    class CutScene62Gancho : Cutscene
    {
        TooltipBalloon _tooltip;
        private int offset;
        private SpecialChest _specialChest;

        public CutScene62Gancho(Rectangle area, string name)
            : base(area, name)
        {
            if (StageSave.saveInfo.globalSwitches.GetSwitch("F6A2_hookshot").value)
            {
                cutSceneEnded = true;
                return;
            }

            // The tooltip starts invisible and only appears as AddTooltip fades it in during the
            // demonstration windows.
            _tooltip = new TooltipBalloon(Sandbox.Self.hero, KeyAction.Command.HOOKSHOT, false);
            _tooltip.alpha = 0;
            Sandbox.Self.AddObject(_tooltip);
            _specialChest = Sandbox.Self.GetObjectByName<SpecialChest>("SpecialChestHook");
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            int offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms - (int)MusicManager.Self.currentHarmony.entry_time));

            // Same remainder-to-delay step as the scroll cutscene: the absolute value plus
            // verificationOffset.
            offset = Math.Abs(offset) + (int)MusicManager.Self.verificationOffset * 1;
            if (offset < (int)MusicManager.Self.verificationOffset)
            {
                if (MusicManager.Self.currentEvent?.name != "Item")
                {
                    // Se não for evento verificar se é bem uma balada do item
                    MusicManager.Self.currentEvent?.melodyChannel.stop();
                    MusicManager.Self.TryPlayNextEvent();
                    MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                }
            }
            hero.Velocity.X = 0;

            if (offset < 0)
                offset = 0;

            AddEvent(() => PositionHero(1946), 5000 + offset, 9000 + offset);
            AddEvent(() => hero.animation.flip = SpriteEffects.None, 10000 + offset);
            AddEvent(() => hero.animation.flip = SpriteEffects.FlipHorizontally, 11800 + offset);
            // Walks the hero to the chest's horizontal centre within a 10-unit tolerance, then
            // attacks while the chest is neither opening nor open.
            AddEvent(() => PositionHero(_specialChest.collisionBounds.Center.X, 10, true, _specialChest), 15000 + offset, 15930 + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 15930 + offset, 16230 + offset));
            AddEvent(() => hero.animation.flip = SpriteEffects.FlipHorizontally, 16260 + offset);


            eventList.Add(new CutsceneEvent(() => SwitchManager.local.SetSwitch("hookshotObtainable", true), 20000 + offset));


            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 22000 + offset, 23000 + offset));

            eventList.Add(new CutsceneEvent(AddTooltip, 26200 + offset, 28000 + offset));
            // The HOOKSHOT, UP and LEFT windows overlap from 26000 to 28000 after the offset, so
            // all three are held together.
            commandList.Add(new CutsceneCommand(KeyAction.Command.HOOKSHOT, 25000 + offset, 28000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.UP, 26000 + offset, 30000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 25500 + offset, 30000 + offset));
            eventList.Add(new CutsceneEvent(RemoveTooltip, 28000 + offset, 33000 + offset));

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 32000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 32800 + offset));

            eventList.Add(new CutsceneEvent(() =>
            {
                // 24 * 16 * 4 is 1536. The hero is walked left until he is at or left of that x.
                if (hero.Position.X > 24 * 16 * 4)
                    commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
            }, 34800 + offset, 37500 + offset));

            eventList.Add(new CutsceneEvent(AddTooltip, 37500 + offset, 40000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.HOOKSHOT, 38000 + offset, 40000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.UP, 38300 + offset, 41000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 38000 + offset, 38500 + offset));
            eventList.Add(new CutsceneEvent(RemoveTooltip, 40000 + offset, 43000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 40800 + offset, 43000 + offset));
        }

        private void AddTooltip()
        {
            // Moves alpha 6% of the way toward 1.1 on each call. Aiming past 1 lets alpha cross 1
            // after about 39 calls from 0, whereas a target of exactly 1 would only approach it.
            _tooltip.alpha = MathHelper.Lerp(_tooltip.alpha, 1.1f, .06f);
        }

        private void RemoveTooltip()
        {
            // Mirror of AddTooltip, aiming below 0 so that alpha passes 0 in a finite number of
            // steps.
            _tooltip.alpha = MathHelper.Lerp(_tooltip.alpha, -0.1f, .06f);
        }

        public override void Update(GameTime gameTime)
        {
            // The tooltip is null when the constructor returned early, hence the check.
            if (_tooltip != null)
                _tooltip.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Steers the hero toward finalPositionX by queuing LEFT or RIGHT while he is more than
        /// minDistanceToDestination away. For example, at x 1900 with target 1946 the distance 46
        /// exceeds 10, so RIGHT is queued. Within range, and only when openChest is set, it queues
        /// ATTACK until the chest reports OpeningOrOpen. chest is read only in that case.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool openChest = false, SpecialChest chest = null)
        {
            float offset = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (offset > minDistanceToDestination)
            {
                KeyAction.Command tempCommand = KeyAction.Command.LEFT;
                if (hero.Position.X < finalPositionX)
                    tempCommand = KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(tempCommand, 0));
                return;
            }
            if (openChest && !chest.OpeningOrOpen)
                commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 0));
        }

        public override void OnCutsceneEnd()
        {
            // Turns gravity back on for the hero and removes the tooltip if it was created.
            hero.ApplyGravity = true;
            if (_tooltip != null)
                _tooltip.kill = true;
        }
    }
}

/*
 * Plays the invisibility potion cutscene once per stage save, unless "F1A2_INVIS" is set. The
 * INVIS_POTION tooltip balloon is made and added with alpha 0 before that check, so it exists
 * whether or not the scene plays; OnCutsceneEnd kills it. When the scene plays, the schedule is
 * shifted by the time left in the current harmony and the hero walks to the chest and opens it.
 * Then the "potInvisObtanable" switch is set and the tooltip fades in. The hero drinks the potion
 * with a sound and a shockwave, stays ethereal while stepping back and forth, and ends in the
 * victory pose. Update drives the tooltip as well as the base cutscene.
 */
using System;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutScene22PocaoInvis : Cutscene
    {
        TooltipBalloon _tooltip;
        SpecialChest _specialChest;
        public CutScene22PocaoInvis(Rectangle area, string name) : base(area, name)
        {
            _tooltip = new TooltipBalloon(Sandbox.Self.hero,KeyAction.Command.INVIS_POTION,false);
            _tooltip.alpha = 0;
            Sandbox.Self.AddObject(_tooltip);

            if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("F1A2_INVIS").value)
            {
                _specialChest = Sandbox.Self.GetObjectByName<SpecialChest>("SpecialChestPotion");
                hero.Velocity = Vector2.Zero;

                uint pos = 0;
                Music.MusicManager.Self.musicBaseChannel.getPosition(out pos, FMOD.TIMEUNIT.MS);
                // Duration minus time since entry, then made non-negative and raised by
                // verificationOffset: 5000 left with a verificationOffset of 100 gives 5100.
                int offset = (int)(Music.MusicManager.Self.currentHarmony.duration - (pos - Music.MusicManager.Self.currentHarmony.entry_time));
                Music.MusicManager.Self.obrigarotyPlay.Clear();
                offset = Math.Abs(offset) + (int)Music.MusicManager.Self.verificationOffset;
                if (offset < Music.MusicManager.Self.verificationOffset)
                {
                    // When this branch runs, the current melody is swapped for the next event and
                    // seeked to the offset, unless the current event is "Item".
                    if (Music.MusicManager.Self.currentEvent?.name != "Item")
                    {
                        Music.MusicManager.Self.currentEvent?.melodyChannel.stop();
                        Music.MusicManager.Self.TryPlayNextEvent();
                        Music.MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offset, FMOD.TIMEUNIT.MS);
                    }

                }
                // Fixed start X for the walk to the chest.
                hero.Position.X = 2152;

                eventList.Add(new CutsceneEvent(() =>
                {
                    Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.CENTERED;
                }, 0));

                AddEvent(() =>
                {
                    // Unlike the other steps, this window starts at 0 instead of at the offset.
                    // Each call queues one step toward the chest, and then ATTACK, through
                    // PositionHero.
                    PositionHero(_specialChest.collisionBounds.Center.X, openChest: true, chest: _specialChest);
                }, 0, 3000 + offset);

                // A short LEFT step back from the chest before the switch is set at 4290 + offset.
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 4000 + offset, 4220 + offset));
                eventList.Add(new CutsceneEvent(() => { SwitchManager.local.SetSwitch("potInvisObtanable", true); }, 4290 + offset));


                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 8700 + offset, 9000 + offset));

                eventList.Add(new CutsceneEvent(AddTooltip, 11300 + offset, 14800 + offset));

                // The potion input, its sound at volume 0.77 and the shockwave at the hero's
                // screen position all start at 13000 + offset.
                commandList.Add(new CutsceneCommand(KeyAction.Command.INVIS_POTION, 13000 + offset));
                AddEvent(() =>
                {
                    SoundManager.PlaySound("potion", false, ChannelGroupManager.SceneFX).setVolume(0.77f);
                    ShaderManager.preScalingShaders.Add(new ShockwaveEffect(500, 0.4f, Sandbox.Self.camera.ObjectPositionOnScreen(hero.Position), true, hero));
                }, 13000 + offset);

                eventList.Add(new CutsceneEvent(RemoveTooltip, 14800 + offset,16000+offset));

                // Holds the counter at 17 from 13100 to 23000 + offset, covering the
                // back-and-forth walk and the victory pose at 22900.
                eventList.Add(new CutsceneEvent(() => hero.EtherealCounter = 17, 13100 + offset, 23000 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 15300 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 15800 + offset));
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 16300 + offset, 17000 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 17200 + offset));

                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 18350 + offset,19720 + offset));

                eventList.Add(new CutsceneEvent(() =>
                {
                    hero.ChangeState("victory", true);
                }, 22900 + offset));


                // Does nothing when run; it is the latest-timed entry, at 26000 + offset.
                eventList.Add(new CutsceneEvent(() =>
                {
                }, 26000 + offset));
            }
        }
        /// <summary>
        /// Queues one step starting at 0: LEFT or RIGHT toward finalPositionX while farther than
        /// minDistanceToDestination. Once close, it queues ATTACK if openChest is true and the
        /// chest is not opening or open. chest must be non-null in that case.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool openChest = false, SpecialChest chest = null)
        {
            var distance = MathHelper.Distance(hero.Position.X, finalPositionX);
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
            // Moves alpha 6% of the way toward 1.1 on each call: from 0 it goes to 0.066, then
            // about 0.128. Aiming past 1 lets it reach 1 after about 39 calls instead of only
            // nearing it.
            _tooltip.alpha = MathHelper.Lerp(_tooltip.alpha, 1.1f, 0.06f);
        }

        void RemoveTooltip()
        {
            // Mirrors AddTooltip toward -0.1; from 1, alpha crosses 0 after about 39 calls.
            _tooltip.alpha = MathHelper.Lerp(_tooltip.alpha, -0.1f, 0.06f);
        }

        public override void Update(GameTime gameTime)
        {
            if (_tooltip != null)
                _tooltip.Update(gameTime);
            base.Update(gameTime);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            _tooltip.kill = true;
        }
    }
}

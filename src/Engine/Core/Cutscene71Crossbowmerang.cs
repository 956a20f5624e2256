/*
 * Scripts the crossbow tutorial. It runs only once the local switch Cutscene71TheGameHappened is
 * set and only while the stage save has no crossbow. The hero's sprite alpha is set to 0, the
 * lever LeverB42 is reset, and the camera is set to FORWARD and then held CENTERED. The hero walks
 * to x 16900, attacks, and fires the crossbow twice while a CROSSBOW tooltip fades in and out. He
 * then jumps, a lightning object is spawned beside him, and he is stunned if he is on the ground.
 * The cutscene ends itself at 25500 ms after the offset.
 */
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Save;

namespace MelneTia.Engine.Core
{
    class Cutscene71Crossbowmerang : Cutscene
    {
        private int offset;
        private Lever lever;
        private TooltipBalloon tooltip;

        public Cutscene71Crossbowmerang(Rectangle area, string name)
            : base(area, name)
        {
            if (!SwitchManager.local.GetSwitch("Cutscene71TheGameHappened").value || StageSave.saveInfo.hasCrossbow)
            {
                cutSceneEnded = true;
                return;
            }
            tooltip = new TooltipBalloon(Sandbox.Self.hero, KeyAction.Command.CROSSBOW, false);
            tooltip.alpha = 0;
            Sandbox.Self.AddObject(tooltip);
            uint ms;
            MusicManager.Self.musicBaseChannel.getPosition(out ms, FMOD.TIMEUNIT.MS);
            // Remaining milliseconds of the current harmony, clamped to 0 so that no scripted time
            // falls before the start.
            offset = (int)(MusicManager.Self.currentHarmony.duration - ((int)ms - (int)MusicManager.Self.currentHarmony.entry_time));
            hero.animation.alpha = 0;
            if (offset < 0)
                offset = 0;

            lever = Sandbox.Self.GetObjectByName<Lever>("LeverB42");
            // Puts the lever back to its idle animation and clears its target switch before the
            // demonstration.
            lever.animation.SetAnimation("idle");
            lever.targetSwitch.value = false;
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;

            AddEvent(fixHeroi, offset);
            // Runs from 0 to offset + 2000, overriding the FORWARD camera state set above with
            // CENTERED and keeping the sprite unflipped.
            AddEvent(fixHeroi2, 0, offset + 2000);
            AddEvent(moveHero, offset, 3500 + offset);

            AddEvent(() => hero.animation.flip = SpriteEffects.None, 4000 + offset);

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 4000 + offset));

            eventList.Add(new CutsceneEvent(AddTooltip, 7300 + offset, 11850 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 7300 + offset, 7800 + offset));
            // The CROSSBOW window starts 200 ms after RIGHT begins and lasts until the tooltip
            // stops fading in.
            commandList.Add(new CutsceneCommand(KeyAction.Command.CROSSBOW, 7500 + offset, 11850 + offset));
            eventList.Add(new CutsceneEvent(RemoveTooltip, 12150 + offset, 15000 + offset));

            AddEvent(()=>hero.ChangeState("idle_piscada",false), 13000+offset);


            eventList.Add(new CutsceneEvent(AddTooltip, 15000 + offset, 17000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.CROSSBOW, 15000 + offset, 17000 + offset));
            // A 100 ms RIGHT tap comes first. UP and LEFT are then held together with CROSSBOW
            // until about 17000 ms.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 15550 + offset, 15650 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.UP, 15600 + offset, 17050 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 15750 + offset, 17050 + offset));
            eventList.Add(new CutsceneEvent(RemoveTooltip, 17000 + offset, 20000 + offset));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 18050 + offset));

            AddEvent(AddLightning, 21600 + offset);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 21000 + offset, 22000 + offset));
            AddEvent(StunHero, 21900 + offset, 25000 + offset);
            eventList.Add(new CutsceneEvent(NegandoFrio, 25000 + offset, 25500 + offset));

            // Ends the cutscene from the timeline at 25500 + offset, just as the NegandoFrio
            // window closes.
            AddEvent(() => { cutSceneEnded = true; }, 25500 + offset);
        }

        private void fixHeroi()
        {
            hero.ChangeState("idle", false);
        }

        private void fixHeroi2()
        {
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.CENTERED;
            hero.animation.flip = SpriteEffects.None;
        }

        private void AddTooltip()
        {
            tooltip.alpha = MathHelper.Lerp(tooltip.alpha, 1.1f, .06f);
        }
        private void RemoveTooltip()
        {
            tooltip.alpha = MathHelper.Lerp(tooltip.alpha, -0.1f, .06f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            tooltip.Update(gameTime);
        }

        void moveHero()
        {
            if (hero.Position.X < 16900)
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
        }
        void AddLightning()
        {
            // Places the lightning 50 units right of the hero, at the bottom of his collision box.
            CutsceneLightning lightning = new CutsceneLightning(new Vector2(hero.Position.X + 50, hero.collisionBounds.Bottom), true, 0.4f, 4);
            Sandbox.Self.AddObject(lightning);
        }

        void StunHero()
        {
            // Only a grounded hero is stunned. StunHero is scheduled from 21900 to 25000 ms, so a
            // hero still in the air can be stunned once he lands.
            if (hero.OnGround)
            {
                hero.ChangeState("stun", false);
                hero.StunCounter = 2;
            }
        }
        void NegandoFrio()
        {
            hero.ChangeState("negando_frio", false);
            hero.Velocity.X = 0;
            // Gravity is switched back on here and horizontal velocity cleared as the scene
            // closes.
            hero.ApplyGravity = true;
        }

        public override void OnCutsceneEnd()
        {
            hero.ChangeState("idle", false);
            // tooltip is null if the constructor returned early.
            if (tooltip != null)
                tooltip.kill = true;
        }
    }

}

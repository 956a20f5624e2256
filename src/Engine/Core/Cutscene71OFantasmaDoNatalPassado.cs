/*
 * Places a second, locked Hero with the boomerang flag just left of the HeroPosition marker, but
 * only once the Cutscene71CrossbowmerangHappened switch is set. The player walks left toward x
 * 15536. The camera then pans slowly to the copy, which plays assustado3, and later returns to the
 * player. Timings after the walk are pushed by the time left in the current harmony segment.
 * OnCutsceneEnd resets the camera, unlocks the player and flags the copy for removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using MelneTia.Objects;

namespace MelneTia.Engine.Core
{
    class Cutscene71OFantasmaDoNatalPassado : Cutscene
    {
        private Hero hero2;
        Vector2 _heroPos;

        public Cutscene71OFantasmaDoNatalPassado(Rectangle area, string name) : base(area, name)
        {

           if(SwitchManager.local.GetSwitch("Cutscene71CrossbowmerangHappened").value == false)
            {
                cutSceneEnded = true;
                return;
            }

           
            _heroPos = Sandbox.Self.GetObjectByName<CustomMarker>("HeroPosition").area.Center.ToVector2();

            uint part = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out part, FMOD.TIMEUNIT.MS);
            // This is the ms left in the harmony segment, made non-negative so that a position
            // past the segment end still gives a positive delay.
            int offsetPart = (int)(MusicManager.Self.currentHarmony.duration - (part - MusicManager.Self.currentHarmony.entry_time));
            offsetPart = Math.Abs(offsetPart);

            // Close to a segment end (under verificationOffset), the melody is stopped, the next
            // music event started, and its melody channel moved to offsetPart ms.
            if (offsetPart < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offsetPart, FMOD.TIMEUNIT.MS);
            }

            hero2 = new Hero();
            hero2.name = "hero2";
            hero2.LockHero();
            hero2.isBoomerangAvaible = true;
            // The x comes from the marker, 10 units left of its center. The y is fixed at 1904.
            hero2.Position = new Vector2(_heroPos.X - 10, 1904);
            hero2.animation.flip = SpriteEffects.None;
            hero2.LockHero();
            Sandbox.Self.AddObject(hero2);




            commandList.Add(new CutsceneCommand(Command.LEFT, 0, 2000));
            // For the first 2000 ms, the fixed LEFT command and PositionHero's per-call presses
            // toward x 15536 overlap. PositionHero stops adding presses within 10 units.
            AddEvent(delegate { PositionHero(15536,10); }, 0, 2000);
            AddEvent(MoveCameraHero2, 4000 + offsetPart);
            AddEvent(delegate { hero2.ChangeState("assustado3"); }, 5500 + offsetPart);
            AddEvent(delegate { hero2.ChangeState("idle"); hero2.LockHero(); }, 6300 + offsetPart);
            AddEvent(MoveCameraToHero1, 8000 + offsetPart, 11000 + offsetPart);

        }
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10)
        {
            // For example, with the hero at 15600 and a target of 15536, the distance is 64 > 10,
            // so LEFT is added. At 15540 the distance is 4 and nothing is added.
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination)
            {
                Command direction = hero.Position.X > finalPositionX ? Command.LEFT : Command.RIGHT;

                commandList.Add(new CutsceneCommand(direction, 0));
            }
        }
        void MoveCameraHero2()
        {
            Sandbox.Self.camera.tweenFactor = 0.01f;
            Sandbox.Self.cameraManager.linkedObject = hero2;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.BACKWARDS;
            hero.LockHero();
        }

        void MoveCameraToHero1()
        {
            Sandbox.Self.cameraManager.linkedObject = hero;
            // This sets the base horizontal state and clears the override that MoveCameraHero2
            // set.
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.BACKWARDS;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
        }

        public override void OnCutsceneEnd()
        {
            Sandbox.Self.camera.tweenFactor = 0.045f;
            Sandbox.Self.cameraManager.linkedObject = hero;
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.BACKWARDS;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;

            hero.UnlockHero();
            // hero2 is null when the constructor returned early, so the check avoids touching it.
            if(hero2!=null)
                hero2.kill = true;

            base.OnCutsceneEnd();
        }
    }
    
}

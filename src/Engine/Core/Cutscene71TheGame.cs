/*
 * Unless the crossbowmerang global switch is set, this adds a second locked Hero with the
 * boomerang flag at x 15536, facing flipped. The player is steered to the HeroPosition marker,
 * plays assustado3, and is locked while the camera slowly follows the copy. The copy is unlocked,
 * LEFT, CROSSBOW and UP commands are scheduled, and it walks right to x 15648, turns and fades out
 * through a door. The camera then returns to the player. All timings after the start are pushed by
 * the time left in the current music harmony segment.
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
    class Cutscene71TheGame : Cutscene
    {

        private Hero _hero2;

        Vector2 _heroPos;

        public Cutscene71TheGame(Rectangle area, string name) : base(area, name)
        {
            if (Save.StageSave.saveInfo.globalSwitches.GetSwitch("crossbowmerang").value == true)
            {
                cutSceneEnded = true;
                return;
            }

            _heroPos = Sandbox.Self.GetObjectByName<CustomMarker>("HeroPosition").area.Center.ToVector2();

            uint part = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out part, FMOD.TIMEUNIT.MS);
            // This is the same music alignment as in the other scenes: ms until the harmony
            // segment ends, made non-negative. Under verificationOffset, the next music event is
            // started and its melody moved to that position.
            int offsetPart = (int)(MusicManager.Self.currentHarmony.duration - (part - MusicManager.Self.currentHarmony.entry_time));
            offsetPart = Math.Abs(offsetPart);

            if (offsetPart < MusicManager.Self.verificationOffset)
            {
                MusicManager.Self.currentEvent.melodyChannel.stop();
                MusicManager.Self.TryPlayNextEvent();
                MusicManager.Self.currentEvent.melodyChannel.setPosition((uint)offsetPart, FMOD.TIMEUNIT.MS);
            }

        

            _hero2 = new Hero();
            _hero2.name = "hero2";
            _hero2.LockHero();
            _hero2.isBoomerangAvaible = true;
            _hero2.Position = new Vector2(15536, 1904);
            _hero2.animation.flip = SpriteEffects.FlipHorizontally;
            // The player is stopped and set idle before PositionHero steers him toward the marker.
            hero.ChangeState("idle");
            hero.Velocity = Vector2.Zero;

            Sandbox.Self.AddObject(_hero2);

            // PositionHero is called through 3000 + offset with setAssustado left false, so here
            // it only steers.
            AddEvent(delegate { PositionHero(_heroPos.X, 10); }, 0, 3000+offsetPart);
            AddEvent(delegate { hero.ChangeState("assustado3"); }, 3200 + offsetPart);
            AddEvent(delegate { hero.ChangeState("idle"); }, 3800 + offsetPart);
            AddEvent(MoveCameraHero2, 4000 + offsetPart);
            AddEvent(UnlockHero2, 6000 + offsetPart);
            // From 7000 + offset: a 200 ms LEFT, then CROSSBOW held 800 ms, with UP and LEFT
            // starting 50 ms later and ending 50 ms after it.
            commandList.Add(new CutsceneCommand(Command.LEFT, 7000+offsetPart, 7200+offsetPart));
            commandList.Add(new CutsceneCommand(Command.CROSSBOW, 7200 + offsetPart, 8000 + offsetPart));
            commandList.Add(new CutsceneCommand(Command.UP, 7250 + offsetPart, 8050 + offsetPart));
            commandList.Add(new CutsceneCommand(Command.LEFT, 7250 + offsetPart, 8050 + offsetPart));

            // MoveHeroToDoor runs in this window and adds RIGHT presses while _hero2 is left of x
            // 15648.
            AddEvent(MoveHeroToDoor, 10000 + offsetPart, 11500 + offsetPart);
            AddEvent(ViraOHeroi, 11700 + offsetPart);
            // Each call lowers _hero2's alpha by 0.02, so going from 1 to 0 takes 50 calls. The
            // calls end at 15000 + offset.
            AddEvent(GetInTheDoor, 13500 + offsetPart, 15000 + offsetPart);

            // This starts during the last 500 ms of GetInTheDoor, so the camera heads back to the
            // player while the copy is still fading.
            AddEvent(MoveCameraToHero1, 14500 + offsetPart, 16500 + offsetPart);

            AddEvent(delegate { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 17500 + offsetPart);
            AddEvent(delegate { hero.animation.flip = SpriteEffects.None; }, 18200 + offsetPart);
        }

        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10, bool setAssustado = false)
        {
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination)
            {
                Command direction = hero.Position.X > finalPositionX ? Command.LEFT : Command.RIGHT;

                commandList.Add(new CutsceneCommand(direction, 0));
                return;
            }
            if (setAssustado == true) {
                hero.Velocity = Vector2.Zero;
                hero.ChangeState("assustado2");
            }
        }

        void MoveCameraHero2()
        {
            Sandbox.Self.camera.tweenFactor = 0.01f;
            Sandbox.Self.cameraManager.linkedObject = _hero2;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.BACKWARDS;
            hero.LockHero();
        }

        void UnlockHero2()
        {
            _hero2.UnlockHero();
        }

        void MoveHeroToDoor()
        {
            if (_hero2.Position.X < 15648)
            {
                commandList.Add(new CutsceneCommand(Command.RIGHT, 0));
            }
        }

        private void GetInTheDoor()
        {
            _hero2.ChangeState("walkingIn");
            _hero2.animation.alpha -= 0.02f;
        }

        private void ViraOHeroi()
        {
            _hero2.animation.flip = SpriteEffects.FlipHorizontally;
        }

        void MoveCameraToHero1()
        {
            Sandbox.Self.cameraManager.linkedObject = hero;
            // This scene sets FORWARD here and in OnCutsceneEnd, where the other 71 scene uses
            // BACKWARDS.
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            Sandbox.Self.cameraManager.overrideHorizontalState = null;
        }

        public override void OnCutsceneEnd()
        {
            Sandbox.Self.camera.tweenFactor = 0.045f;
            Sandbox.Self.cameraManager.linkedObject = hero;
            Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            // This clears camera.isOverrided. The cameraManager override set by MoveCameraHero2 is
            // cleared in MoveCameraToHero1.
            Sandbox.Self.camera.isOverrided = false;

            hero.UnlockHero();
            // _hero2 is null when the constructor returned early, so the check avoids touching it.
            if (_hero2 != null)
                _hero2.kill = true;

            base.OnCutsceneEnd();
        }
    }
}

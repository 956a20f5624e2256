/*
 * Scripts a cutscene on a millisecond timeline. An attack and a run of timed moves and jumps bring
 * the hero to a door. The door opens, the hero walks in and fades out, the door closes and the
 * scene transitions out. At 24000 ms the save is rebuilt from the stage save with a key switch
 * set, and play moves to a video scene.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
	class CutSceneVillaDLCdosMortos : Cutscene {
        CutsceneVillageDoor theDoor;

		public CutSceneVillaDLCdosMortos(Rectangle area, String name) : base(area, name)
		{
            heroCanBlink = false;
            theDoor = Sandbox.Self.GetObjectByName<CutsceneVillageDoor>("CutsceneDoor");

            commandList.Add(new CutsceneCommand(KeyAction.Command.ATTACK, 4500));
            
            // From 4800 to 11800 ms, moveHero queues a LEFT on every update while the hero is
            // right of x 3115.
            AddEvent(moveHero, 4800, 11800);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 11820));
            // In each pair the JUMP hold outlasts the RIGHT hold, so the hero keeps rising after
            // horizontal input stops.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 12200, 12800));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 12200, 13000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 13800, 14360));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 13800, 14600));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 15400, 16200));
            // From 15400 to 18800 ms, moveHero2 queues a RIGHT on every update while the hero is
            // left of x 3648.
            AddEvent(moveHero2, 15400, 18800);
           
            AddEvent(OpenDoor, 19000);
            eventList.Add(new CutsceneEvent(delegate () {
                Sandbox.Self.hero.ChangeState("walkingIn");
            }, 19080));
            eventList.Add(new CutsceneEvent(delegate () {
                // At 0.012 per update, alpha goes from 1 to 0 in about 84 updates, long before the
                // window closes at 30000 ms.
                hero.animation.alpha = hero.animation.alpha.StepTowards(0f, 0.012f);
            }, 19080, 30000));          
            AddEvent(CloseDoor, 20500);
            eventList.Add(new CutsceneEvent(delegate ()
            {
                Sandbox.Self.transitioningIn = false;
                Sandbox.Self.transitioningOut = true;
            }, 22000));
            eventList.Add(new CutsceneEvent(delegate ()
            {
                // The current save's info is replaced by a clone of the stage save before the key
                // switch is set, so the switch lands on the copy that gets saved.
                Save.CurrentSave.saveInfo = Save.StageSave.saveInfo.Clone();
                Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("HeroiTemChaveDLCMortos", true);
                Save.SaveGame();
                MelneTia.Core.SceneManagement.SceneManager.SetScene(new MelneTia.Scenes.VideoStartDLCMortos());
                    }, 24000));
        }
        private void moveHero()
        {
            if (hero.Position.X > 3115f) {
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
            }
        }

        private void moveHero2()
        {
            if (hero.Position.X < 3648f) {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }
        }
        private void OpenDoor()
        {
            theDoor.OpenPorta();
        }
        private void CloseDoor() 
        {
            theDoor.ClosePorta();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}

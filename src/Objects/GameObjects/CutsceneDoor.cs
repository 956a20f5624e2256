/*
 * A laser door that starts a scripted walk-through the first time a hero standing on the ground
 * touches it. DoorCutscene drives the hero in the door's direction and sets isOpen so Update
 * shrinks the beam. It then clears isOpen so the beam grows back to its starting height. The beam
 * is drawn into its collision rectangle, so the shown beam and the blocking area match.
 */
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Core.KeyAction;

namespace MelneTia.Objects.GameObjects
{
    class CutsceneDoor : Object2D
    {
        /// <summary>
        /// Only ever set to true, so each door triggers its cutscene at most once.
        /// </summary>
        bool cutsceneTriggered = false;
        bool goingLeft = false;
        public bool isOpen = false;
        Rectangle initialArea;
        Object2D transition;

        public CutsceneDoor(Rectangle area, bool goingLeft) : base(Loader.LoadTexture("Objects/doorbeam",Loader.ContentGroup.LEVEL))
        {
            collisionBounds = area;
            initialArea = area;
            this.goingLeft = goingLeft;
            collidesWithSolid = false;
            isSolid = true;
            spriteLayer = 1;
            transition = new VillageDoorTransition();
            transition.alpha = 0;
            Sandbox.Self.AddObject(transition);
            SoundManager.CreateSound("Porta laser", @"Content/Sound/Level 8/Ato 2/Porta laser.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                if(!cutsceneTriggered & (otherObject as Hero).OnGround)
                {
                    cutsceneTriggered = true;
                    CutSceneManager.TriggerCutscene(new DoorCutscene(goingLeft, this));
                }
            }

            base.OnCollide(otherObject);
        }

        public override void Update(GameTime gameTime)
        {
            if(isOpen)
            {
                // Height moves 4 pixels per update toward 0 while open and back toward the
                // original height while closed, with the top edge fixed. A 64-pixel beam takes 16
                // updates to vanish.
                collisionBounds.Height = ExtensionMethods.StepTowards(collisionBounds.Height, 0, 4);
            }
            else
            {
                collisionBounds.Height = ExtensionMethods.StepTowards(collisionBounds.Height, initialArea.Height, 4);
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, collisionBounds, Color.White*alpha);
        }
    }
    class DoorCutscene : Cutscene
    {
        CutsceneDoor door;

        public DoorCutscene(bool left, CutsceneDoor door) : base(Rectangle.Empty, "DoorCutscene")
        {
            this.door = door;
            // The same direction command is used for the first step and for the walk from 1400 to
            // 1900. That walk falls between the door opening at 700 and closing at 2300.
            Command cmd = left ? Command.LEFT : Command.RIGHT;
            commandList.Add(new CutsceneCommand(cmd,1));
            
            AddEvent(delegate() { OpenDoor(); }, 700);
            commandList.Add(new CutsceneCommand(cmd, 1400,1900));
            AddEvent(delegate () { CloseDoor(); }, 2300);
            // This event does nothing itself; it only adds one more entry to the timeline, at
            // 2800.
            AddEvent(delegate () { return; }, 2800);
        }

        private void OpenDoor()
        {
            door.isOpen = true;
            SoundManager.PlaySceneSoundFX("Porta laser",false);
        }
        private void CloseDoor()
        {
            SoundManager.PlaySceneSoundFX("Porta laser", false);
            door.isOpen = false;
            hero.InvulCounter = 90;
        }
    }
}

/*
 * Plays a scripted cutscene by faking keyboard input and running timed actions. Each Update
 * advances a cutscene clock in milliseconds and gathers the keys of commands that are active at
 * that time. Each CutsceneEvent is updated with the clock, and expired commands and finished
 * events are dropped. The gathered keys then replace Controller.currentKeyboardState, so any code
 * that reads the controller sees only the scripted keys. The cutscene counts as ended once both
 * lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Engine.Core
{
    internal class Cutscene
    {
        public string Name;
        protected Hero hero;

        public TimeSpan cutsceneTime;
        public bool cutSceneEnded;

        protected List<CutsceneCommand> commandList;
        protected List<CutsceneEvent> eventList;

        /// <summary>
        /// Rebuilt from scratch on every Update, so a key stays down only while some command keeps
        /// adding it.
        /// </summary>
        private List<Keys> keyList = new List<Keys>();

        public bool ShowCinemaBars;
        public bool heroCanBlink = true;

        public bool accurateTime;

        protected Rectangle area;

        public Cutscene(Rectangle area, string name)
        {
            Name = name;
            hero = Sandbox.Self.hero;
            commandList = new List<CutsceneCommand>();
            eventList = new List<CutsceneEvent>();
            ShowCinemaBars = true;
            this.area = area;
            accurateTime = false;
        }

        public virtual void Update(GameTime gameTime)
        {
            // The fixed step adds about 16.67 ms per call, so 60 calls always make one second
            // whatever the real frame time; accurateTime switches to the real elapsed game time.
            if (!accurateTime)
                cutsceneTime = cutsceneTime.Add(TimeSpan.FromSeconds(1.0 / 60));
            else
                cutsceneTime = cutsceneTime.Add(gameTime.ElapsedGameTime);

            keyList.Clear();

            for (int i = 0; i < commandList.Count(); i++)
            {
                if (!commandList[i].isInstantEvent)
                {
                    // Both bounds are strict. With initialTime 1000 and finalTime 2000, the key is
                    // held at 1500 ms and the command is removed once the clock passes 2000. At
                    // exactly 1000 or 2000 ms neither branch runs, so the command is kept but adds
                    // no key.
                    if (cutsceneTime.TotalMilliseconds > commandList[i].initialTime && cutsceneTime.TotalMilliseconds < commandList[i].finalTime)
                    {
                        keyList.Add(Controller.GetKeyboardAction(commandList[i].command).assignedKey);
                    }
                    else if (cutsceneTime.TotalMilliseconds > commandList[i].finalTime)
                    {
                        commandList.RemoveAt(i);
                        i--;
                    }
                }
                else
                {
                    // An instant command adds its key on the first frame after pressTime and is
                    // removed in the same pass, so it acts as a single-frame press.
                    if (cutsceneTime.TotalMilliseconds > commandList[i].pressTime)
                    {
                        keyList.Add(Controller.GetKeyboardAction(commandList[i].command).assignedKey);
                        commandList.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Iterating backwards lets RemoveAt drop finished events without skipping the next
            // one.
            for(int i = eventList.Count -1 ; i >= 0; i--)
            {
                eventList[i].Update(cutsceneTime);
                if(eventList[i].finished)
                    eventList.RemoveAt(i);
            }

            // Runs even when no command is active, which leaves every key released.
            Controller.currentKeyboardState = new KeyboardState(keyList.ToArray());

            VerifyCutsceneEnd();
        }

        public void AddEvent(Action action, int initialTime, int finalTime)
        {
            eventList.Add(new CutsceneEvent(action, initialTime, finalTime));
        }

        public void AddEvent(Action action, int time)
        {
            eventList.Add(new CutsceneEvent(action, time));
        }

        public virtual void VerifyCutsceneEnd()
        {
            // Still-active commands and unfinished events both hold cutSceneEnded false.
            cutSceneEnded = commandList.Count == 0 && eventList.Count == 0;
        }

        public virtual void Draw(SpriteBatch sb)
        {

        }

        public virtual void DrawInHUD(SpriteBatch sb)
        {

        }

        public virtual void OnCutsceneEnd()
        {

        }

        public virtual void PostUpdate()
        {

        }
    }
}

/*
 * A wandering villager that alternates between idling and walking between minX and maxX. It
 * switches to a talk state with a Textbox when the hero overlaps it and presses select. It keeps
 * its own table of Hero.HeroState entries, and ChangeState selects both the update delegate and
 * the animation of the same name, so every state needs a matching animation. The line shown is
 * chosen at talk time from the villager's name and from global and local switches, with later
 * checks overriding earlier ones. LockNPC and UnlockNPC let other code hold it idle.
 */
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.NPCs
{
    class Villager : AnimatedDynamicObject
    {
        /// <summary>
        /// Current dialogue line. It starts as the constructor's string, and any replacement made
        /// in VerifyTalk persists for later conversations.
        /// </summary>
        string text;
        public Textbox textbox;
        int idleCounter;
        int minX, maxX;
        Hero.HeroState currentState;
        Dictionary<string, Hero.HeroState> states = new Dictionary<string, Hero.HeroState>();
        /// <summary>
        /// Walking direction: true moves toward +X, false toward -X.
        /// </summary>
        bool going;
        string name;
        bool lockNPC;
        bool played101, beatenWorld8;

        /// <summary>
        /// The type is clamped to 1 through 7 before choosing the texture, so a type of 9 loads
        /// villager7 and a type of 0 loads villager1.
        /// </summary>
        public Villager(int type, string stringName, int minX, int maxX)
            : base(null, new Animation(Loader.LoadTexture("NPCs/villager" + MathHelper.Clamp(type, 1, 7), Loader.ContentGroup.LEVEL)))
        {
            // These global switches are read only here, so a change made later in the stage does
            // not affect the endgame line for this instance.
            played101 = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("played101");
            beatenWorld8 = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");
            text = GetNpcString(stringName);
            name = stringName;
            this.minX = minX;
            this.maxX = maxX;
            idleCounter = RNG.NextInt(60, 240);

            animation.AddAnimationC("walk", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("talk", 64, 64, 2, 9, Animation.LoopType.InfiniteLoop,0,64);
            animation.AddAnimationC("idle", 64, 64, new Point[] { new Point(0, 6), new Point(1, 120) }, Animation.LoopType.InfiniteLoop, 128, 64);

            AddState("walk", UpdateWalk);
            AddState("talk", UpdateTalk);
            AddState("idle", UpdateIdle);

            ChangeState("idle");
        }

        public override void Initialize()
        {
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);

            base.Initialize();
        }

        void ChangeState(string state)
        {
            // A name that was not registered with AddState throws from the dictionary lookup.
            currentState = states[state];
            animation.SetAnimation(state);
        }


        void AddState(string name, Action updateMethod)
        {
            states.Add(name, new Hero.HeroState(name, updateMethod));
        }

        public override void Update(GameTime gameTime)
        {
            // The state update runs before the talk check, so a conversation started this frame
            // begins running UpdateTalk on the next update.
            currentState.Update();
            VerifyTalk();
            base.Update(gameTime);
        }
        //===========================================
        // Colisões
        //===========================================
        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 64, 64).CenterOnTopLeft();
        }
        //===========================================
        // Métodos Internos
        //===========================================
        void VerifyTalk()
        {
            // Select presses are ignored while talking, so only one textbox exists at a time.
            if (currentState.name == "talk")
                return;

            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                // The villager turns toward the hero and sets going to match. Because UpdateIdle
                // reverses going when a walk starts, a hero on the left (going false) leads to a
                // walk to the right, away from the hero.
                if (Sandbox.Self.hero.collisionBounds.Center.X < collisionBounds.Center.X)
                {
                    animation.flip = SpriteEffects.FlipHorizontally;
                    going = false;
                }
                else
                {
                    animation.flip = SpriteEffects.None;
                    going = true;
                }
                
                // The sad lines apply only when the global CutSceneVilaNpcsHappenned switch is on,
                // CutSceneLagrimasDaMorenaHappened is off, and the local CutSceneVilaNpcs switch
                // is off.
                bool cutSceneCondition = (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value
                                         && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value
                                         && !SwitchManager.local.GetSwitchValue("CutSceneVilaNpcs"));

                if (cutSceneCondition)
                {
                    if (name == "NPC_Dude_1")
                    {
                        text = GetNpcString("NPC_FEIRADAFRUTA_TRISTE");
                    }
                    else if (name == "NPC_Woman_1")
                    {
                        text = GetNpcString("NPC_WOMAN_TRISTE");
                    }
                    else if (name == "Villager_STR_1")
                    {
                        text = GetNpcString("NPC_DUDEQUEBEBE_TRISTE");
                    }
                    else if (name == "Villager_STR_2")
                    {
                        text = GetNpcString("Villager_STR_2_TRISTE");
                    }
                }
                else if (SwitchManager.local.GetSwitch("CutSceneVilaNpcs").value)
                {
                    if (name == "NPC_Dude_1")
                        text = GetNpcString("NPC_DUDE_CUT");
                    else if (name == "NPC_Woman_1")
                        text = GetNpcString("NPC_WOMAN_CUT");
                }

                // This check comes after the other two, so for NPC_Woman_1 it overrides both the
                // sad line and the cutscene line.
                if (name == "NPC_Woman_1" && !played101 && beatenWorld8)
                {
                    text = GetNpcString("NPC_WOMAN_ENDGAME");
                }

                textbox = new Textbox(text, "Left", false, 4);
                textbox.Position = this.Position;
                // The textbox starts 80 pixels above the villager and is then centered.
                textbox.Position.Y -= 80;
                textbox.CenterTextbox();


                // Only outside the sad condition: if Event009 is off, the kid marks its cutscene
                // as started and links the textbox's end switch. The game is saved on every such
                // talk either way.
                if (name == "NPC_Kid_1" && !cutSceneCondition)
                {
                    if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event009").value)
                    {
                        SwitchManager.local.SetSwitch("CutsceneKidStarted", true);
                        textbox.cutsceneEndedTrigger = SwitchManager.local.GetSwitch("CutsceneKidEnded");
                    }

                    Save.SaveGame();
                }



                Sandbox.Self.AddObject(textbox);
                Sandbox.Self.hero.ChangeState("idle", false);
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                // The hero is set to idle and stopped, and the villager's own horizontal speed is
                // zeroed before it enters talk.
                Velocity.X = 0;
                ChangeState("talk");
                Sandbox.Self.hero.TalkToNPC(false);
            }
        }

        void UpdateWalk()
        {
            // A locked villager drops out of walking at once and stays idle until UnlockNPC.
            if (lockNPC)
            {
                ChangeState("idle");
                return;
            }
            animation.flip = !going ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            Velocity.X = going ? 1 : -1;
            idleCounter--;
            if (idleCounter <= 0)
            {
                Velocity.X = 0;
                idleCounter = RNG.NextInt(120, 300);
            }
            // The && binds tighter than ||, so this reads as "moving right past maxX" or "moving
            // left before minX".
            if (going && Position.X > maxX || !going && Position.X < minX)
            {
                Velocity.X = 0;
                ChangeState("idle");
                idleCounter = RNG.NextInt(120, 300);
            }
        }

        void UpdateTalk()
        {
            // Talk ends once the textbox is gone or killed, and idle then gets a fresh random
            // wait.
            if (textbox == null || textbox.kill)
            {
                textbox = null;
                ChangeState("idle");
                idleCounter = RNG.NextInt(60, 240);
            }
        }

        void UpdateIdle()
        {
            idleCounter--;
            // A walk starts only when the counter has run out, the villager is not locked, and the
            // local cutscene switch is off. Each new walk reverses direction.
            if (idleCounter <= 0 && !lockNPC && !SwitchManager.local.GetSwitch("CutSceneVilaNpcs").value)
            {
                ChangeState("walk");
                idleCounter = RNG.NextInt(60, 240);
                going = !going;
            }
        }

        string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }

        public void LockNPC()
        {
            // Speed is zeroed and the state forced to idle right away. Both UpdateIdle and
            // UpdateWalk honor lockNPC until UnlockNPC clears it.
            Velocity.X = 0;
            ChangeState("idle");
            lockNPC = true;
        }

        public void UnlockNPC()
        {
            lockNPC = false;
        }
    }
}

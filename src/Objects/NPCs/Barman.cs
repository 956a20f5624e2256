/*
 * Runs a bartender NPC as a two-state machine built on Character. In idle it plays a
 * glass-cleaning sound on a throttled beat, waits out a cooldown, and opens a conversation when
 * the hero overlaps it and presses select. In talk it waits for the open Textbox to be killed,
 * then frees the hero. Global save switches pick the line, and one branch adds a SelectionBox
 * whose two callbacks swap in a reply textbox and stay in talk, so the hero is unlocked only when
 * that last box closes.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.NPCs
{
    class Barman:Character
    {
        /// <summary>
        /// The textbox on screen during a conversation; UpdateTalk polls its kill flag, and the
        /// selection callbacks replace it with a reply box.
        /// </summary>
        Textbox textbox;
        /// <summary>
        /// Counted down once per idle update after a conversation; while above zero no new
        /// conversation can start, so the select press that closed the box cannot reopen one at
        /// once.
        /// </summary>
        int talkCooldown;
        SelectionBox selection;
        public Barman():base(Loader.LoadTexture("NPCs/barman", Loader.ContentGroup.LEVEL))
        {
            animation.AddAnimationC("idle", 64,64, 2, 8, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("talk", 64, 64, 2, 8, Animation.LoopType.InfiniteLoop,0,64);
            AddState("idle", UpdateIdle);
            AddState("talk", UpdateTalk);
            ChangeState("idle");
            SoundManager.CreateSound("Limpa copo", "Content/Sound/Level 0/Limpa copo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Counts the qualifying sound ticks so the sound plays on only one of every four.
        /// </summary>
        private int delayLimpaCopo;

        void UpdateIdle()
        {
            // The increment runs only when the animation is at tick 2 and on screen, and the sound
            // plays only when the counter was 0: 0 plays and becomes 1, the next hits give 2, 3,
            // 4, then the reset returns it to 0.
            if (animation.timeCounter == 2 && onScreen && delayLimpaCopo++ == 0)
            {
                SoundManager.PlaySceneSoundFX("Limpa copo", false).setVolume(0.5f);
            }
                if (delayLimpaCopo == 4)
                    delayLimpaCopo = 0;
                // This sits after the sound code, so the sound keeps its beat during the cooldown.
                if(talkCooldown>0)
            {
                talkCooldown--;
                return;
            }
            if(Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                // True only between two cutscenes: the villa one has happened and the other has
                // not. This branch is checked first, so it wins over the DLC offer.
                bool talkAfterVillainChanges = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value;
                string txt;
                bool selectionHappened = false;
                //Dog Lost
                if (talkAfterVillainChanges)
                {
                    txt = GetNpcString("NPC_BARMAN_TRISTE");
                }
                else if (SteamManager.ALendaDosMortosAvaiable && Save.CurrentSave.saveInfo.hasCrossbow)
                {
                    // Having act91Beaten grants the key switch, so that player gets the
                    // already-has-key line instead of the question.
                    if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act91Beaten").value)
                        Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("HeroiTemChaveDLCMortos", true);

                    if (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("HeroiTemChaveDLCMortos").value)
                    {
                        txt = GetNpcString("NPC_BARMAN_DLC_PERGUNTA");
                        // The textbox made below ignores input while this box is up, so the
                        // conversation can only move on through DLCConfirm or DLCNope.
                        selection = new SelectionBox(DLCConfirm,DLCNope);
                        selection.Position = new Vector2(Position.X+140, Position.Y);
                        Sandbox.Self.AddObject(selection);
                        selectionHappened = true;
                    }
                    else txt = GetNpcString("NPC_BARMAN_DLC_JA_TEM_CHAVE");
                }
                else
                {
                    txt = GetNpcString("NPC_Barman_1");
                }
                // The hero stays locked until UpdateTalk sees the final textbox killed.
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                textbox = new Textbox(txt,"Left",false,4);
                textbox.Position = Position;
                textbox.Position.Y -= 80;
                textbox.CenterTextbox();
                textbox.ignoreInput = selectionHappened;
                Sandbox.Self.AddObject(textbox);
                ChangeState("talk");
                Sandbox.Self.hero.TalkToNPC(selection!=null);
            }
        }
        public override void Initialize()
        {
            // Removing before inserting keeps one entry and moves this NPC to index 0 of the
            // object list.
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);
            base.Initialize();
        }
        void UpdateTalk()
        {
            if(textbox.kill)
            {
                textbox = null;
                Sandbox.Self.hero.UnlockHero();
                // Gives 30 idle updates before select can start another conversation.
                talkCooldown = 30;
                ChangeState("idle");
            }
        }

        /// <summary>
        /// Yes answer of the selection box: drops the selection, kills the question box, shows the
        /// reply 64 pixels above the NPC, re-enters talk so UpdateTalk watches the reply, and
        /// starts the cutscene.
        /// </summary>
        private void DLCConfirm()
        {
            selection = null;
            textbox.kill = true;
            textbox = new Textbox(GetNpcString("NPC_BARMAN_DLC_SIM"),"Left",false,4);
            textbox.Position = Position+new Vector2(0,-64);
            textbox.CenterTextbox();
            Sandbox.Self.AddObject(textbox);
            ChangeState("talk");
            CutSceneManager.TriggerCutscene("CutSceneVillaDLCdosMortos", Rectangle.Empty);
        }
        /// <summary>
        /// No answer: the same swap of question box for reply box, without the cutscene.
        /// </summary>
        private void DLCNope()
        {
            selection = null;
            textbox.kill = true;
            textbox = new Textbox(GetNpcString("NPC_BARMAN_DLC_NAO"), "Left", false, 4);
            textbox.Position = Position + new Vector2(0, -64);
            textbox.CenterTextbox();
            Sandbox.Self.AddObject(textbox);
            ChangeState("talk");
        }

        public override void CalculateCollisionBounds()
        {
            // A 64 by 64 box centred on Position; for example, Position (100, 200) gives a box
            // from (68, 168) to (132, 232).
            collisionBounds = new Rectangle(Position.intX()-32, Position.intY()-32, 64, 64);
        }

        private string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }
    }
}

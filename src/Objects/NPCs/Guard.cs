/*
 * Runs a guard NPC that alternates between a long idle hold and a dance, each animation's finish
 * callback switching to the other, with both states sharing UpdateDance for interaction. On select
 * it opens a level summary, starts a cutscene, or shows a timed Textbox chosen by a chain of save
 * switches, and then saves. Other objects drive it through Talk, CloseTextBox, StopTalking and
 * ShowSumario. Once world10Beaten is set, it also draws an extra entrance sprite under itself.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.NPCs
{
    class Guard : Character
    {
        /// <summary>
        /// Null when no text is up; UpdateTalk and Talk both check it before use.
        /// </summary>
        Textbox _textbox;
        int _talkCooldown;
        /// <summary>
        /// Cached in Initialize; ShowSumario and the summary cleanup in UpdateDance depend on it.
        /// </summary>
        Hero _hero;
        /// <summary>
        /// The open summary; while it is non-null, select does not open a second one, and it is
        /// cleared once killed.
        /// </summary>
        GuardFaseSumario _sumario;
        public Guard() : base(Loader.LoadTexture("NPCs/guard", Loader.ContentGroup.LEVEL))
        {
            // Idle holds one frame for 300, then switches to dance, whose 12 frames lead back to
            // idle, so the two loop for as long as the guard is not talking.
            animation.AddAnimationC("idle", 64, 64, 1, 300, Animation.LoopType.FixedLastFrame,0,0,0,0,()=>ChangeState("dance"));
            animation.AddAnimationC("dance", 64, 64, 12, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0,()=>ChangeState("idle"));
            animation.AddAnimationC("talk", 64, 64, 2, 12, Animation.LoopType.InfiniteLoop, 0, 64);
            AddState("idle", UpdateDance);
            AddState("dance", UpdateDance);
            AddState("talk", UpdateTalk);
            ChangeState("idle");
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world10Beaten"))
            {
                // This object is not added to the scene list; only Draw below renders it, before
                // the guard, so the guard is drawn over it.
                dlcEntrance = new Object2D(Loader.LoadTexture("Objects/Beach_DLC_Entrance", Loader.ContentGroup.LEVEL));
                dlcEntrance.Position = new Vector2(375, 1846);
            }
        }
        public override void Initialize()
        {
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);
            _hero = Sandbox.Self.hero;
            base.Initialize();
            // Read after base.Initialize; once true, every select opens the summary instead of
            // dialogue.
            dlcTalk = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("beachPrologue");
        }

        public void ShowSumario()
        {
            _hero.LockHero();
            // The summary is anchored 15 pixels left of and 75 pixels above the guard.
            _sumario = new GuardFaseSumario(1, 11,Position+new Vector2(-15,-75));
            Sandbox.Self.AddObject(_sumario);
        }

        void UpdateDance()
        {
            // The hero is unlocked here rather than in UpdateTalk, because the summary path never
            // enters talk.
            if (_sumario != null && _sumario.kill)
            {
                _hero.UnlockHero();
                _sumario = null;
            }
            if (_talkCooldown > 0)
            {
                _talkCooldown--;
                return;
            }
            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                if (dlcTalk)
                {
                    if (_sumario == null)
                        ShowSumario();
                    return;
                }
                // Unlike the other NPCs, the hero is set to idle and stopped but not locked.
                Sandbox.Self.hero.ChangeState("idle", false);
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                bool talkAfterVillainChanges = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value;
                // In the window after the villa cutscene and before the other one, no new text is
                // made, so only the save below runs.
                if (!talkAfterVillainChanges)
                {
                    if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world10Beaten"))
                    {
                        if (!Sandbox.Self.hero.isAirHookshotUpgradeAvaiable)
                        {
                            _textbox = new Textbox(GetNpcString("NPC_Guard_2"), "Left", false, 4);
                        }
                        else if (Sandbox.Self.hero.isAirHookshotUpgradeAvaiable && !dlcTalk)
                        {
                            // Writes beachPrologue into the stage save, makes it the current save,
                            // and saves before the cutscene, so later selects take the summary
                            // path; the return skips the textbox and the save below.
                            Save.StageSave.saveInfo.globalSwitches.SetSwitch("beachPrologue", true);
                            dlcTalk = true;
                            Save.CurrentSave = Save.StageSave;
                            Save.SaveGame();
                            CutSceneManager.TriggerCutscene("CutsceneDLCBeach", Rectangle.Empty);
                            return;
                        }
                    }
                    else if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event006").value)
                    {
                        SwitchManager.local.SetSwitch("CutsceneGuard1Started", true);
                        _textbox = new Textbox(GetNpcString("NPC_Guard_1"), "Left", false, 4);
                    }
                    else if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event011").value)
                    {
                        SwitchManager.local.SetSwitch("CutsceneGuard2Started", true);
                        _textbox = new Textbox(GetNpcString("NPC_Guard_1"), "Left", false, 4);
                    }
                    else if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event012").value)
                    {
                        SwitchManager.local.SetSwitch("CutsceneGuard3Started", true);
                        _textbox = new Textbox(GetNpcString("NPC_Guard_1"), "Left", false, 4);
                    }
                    else if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("Event007").value)
                    {
                        SwitchManager.local.SetSwitch("CutsceneGuard4Started", true);
                        _textbox = new Textbox(GetNpcString("NPC_Guard_1"), "Left", false, 4);
                    }
                    else _textbox = new Textbox(GetNpcString("NPC_Guard_2"), "Left", false, 4);
                }
                if (_textbox!=null)
                {
                    _textbox.Position = Position;
                    _textbox.Position.Y -= 80;
                    _textbox.CenterTextbox();
                    // Marked timed with a timer of 240, unlike the other NPCs' boxes.
                    _textbox.timer = 240;
                    _textbox.timed = true;
                }
                
                // Saves on every select that reaches this point, including when no text was
                // chosen.
                Save.SaveGame();
                if (_textbox != null)
                {
                    Sandbox.Self.AddObject(_textbox);
                    ChangeState("talk");
                    Sandbox.Self.hero.TalkToNPC(false);
                }
            }
        }
        void UpdateTalk()
        {
            // The null check is needed because Talk and StopTalking can change the state from
            // outside.
            if (_textbox!=null && _textbox.kill)
            {
                _textbox = null;
                _talkCooldown = 30;
                ChangeState("idle");
            }
        }

        /// <summary>
        /// Leaves talk without touching the textbox and sets the 30-update cooldown.
        /// </summary>
        public void StopTalking()
        {
            _talkCooldown = 30;
            ChangeState("idle");
        }

        /// <summary>
        /// Needs an open textbox; _textbox must be non-null here.
        /// </summary>
        public void CloseTextBox()
        {
            _textbox.Disappear();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 64, 64).CenterOnTopLeft();
        }

        private string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }

        /// <summary>
        /// The text is a key looked up through LanguageManager. Any open box is killed and
        /// replaced, horizontal movement stops, and the guard enters talk, so UpdateTalk returns it
        /// to idle once the new box is killed.
        /// </summary>
        public void Talk(string text)
        {
            if (_textbox!=null)
            {
                _textbox.kill = true;
            }
            _textbox = new Textbox(GetNpcString(text), "Left", false, 4) {Position = Position};
            _textbox.Position = Position;
            _textbox.Position.Y -= 80;
            _textbox.CenterTextbox();
            Sandbox.Self.AddObject(_textbox);
            Velocity.X = 0;
            ChangeState("talk");
        }

        private bool dlcTalk;
        private Object2D dlcEntrance;


        /// <summary>
        /// Draws the entrance first, so the guard sprite lies on top of it.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (dlcEntrance!=null)
                dlcEntrance.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }
    }
}

/*
 * Runs the blacksmith NPC with the idle and talk cycle of the other Character NPCs. Idle plays an
 * anvil sound at one animation tick while on screen, then, after the cooldown, opens a Textbox
 * when the hero overlaps it and presses select. Talk waits for that box to be killed, then unlocks
 * the hero and returns to idle with a 30-update cooldown.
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
    class Blacksmith:Character
    {
        /// <summary>
        /// Public, so other objects can reach the open textbox; it is null outside a conversation.
        /// </summary>
        public Textbox t;
        /// <summary>
        /// Set to 30 when a conversation ends and counted down once per idle update; while above
        /// zero, select is ignored.
        /// </summary>
        int talkCooldown;
        public Blacksmith():base(Loader.LoadTexture("NPCs/blacksmith", Loader.ContentGroup.LEVEL))
        {
            animation.AddAnimationC("idle", 64, 64, 8, 8, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("talk", 64, 64, 2, 12, Animation.LoopType.InfiniteLoop,0,64);
            AddState("idle", UpdateIdle);
            AddState("talk", UpdateTalk);
            ChangeState("idle");
            SoundManager.CreateSound("Bigorna", "Content/Sound/Level 0/Bigorna.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        void UpdateIdle()
        {
            // Tick 24 of the idle loop, only while visible; this check comes before the cooldown
            // return, so the sound also plays during cooldown.
            if (animation.timeCounter == 24 && onScreen)
            {
                SoundManager.PlaySceneSoundFX("Bigorna", false).setVolume(0.5f);
            }
            if (talkCooldown>0)
            {
                talkCooldown--;
                return;
            }
            if(Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds) && Controller.IsSelectPressed())
            {
                // The hero is locked before the text is chosen and unlocked only in UpdateTalk.
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                bool talkAfterVillainChanges = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value;
                string txt;
                if (!talkAfterVillainChanges)
                {
                    txt = GetNpcString("NPC_Blacksmith_1");

                }
                else  //Dog Lost
                {
                    txt = GetNpcString("NPC_BLACKSMITH_TRISTE");
                }
                // This local switch is checked last, so while it is set it overrides both the
                // normal and the saddened line.
                if (SwitchManager.local.GetSwitch("CutSceneVilaNpcs").value)
                    txt = GetNpcString("NPC_Blacksmith_CUT");
                t = new Textbox(txt, "Left",false,4);
                t.Position = Position;
                t.Position.Y -= 80;
                t.CenterTextbox();
                Sandbox.Self.AddObject(t);
                ChangeState("talk");
            }
        }
        public override void Initialize()
        {
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);
            base.Initialize();
        }
        void UpdateTalk()
        {
            if (t.kill)
            {
                t = null;

                Sandbox.Self.hero.UnlockHero();
                talkCooldown = 30;
                ChangeState("idle");
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A 64 by 80 box built at Position and then passed through CenterOnTopLeft.
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 64, 80).CenterOnTopLeft();
        }

        private string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }
    }
}

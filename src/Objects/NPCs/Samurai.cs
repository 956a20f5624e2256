/*
 * An NPC that sells up to two combos, recorded in the stage save, and talks about them. In idle,
 * pressing select while overlapping the hero opens a textbox; while a combo is still unbought it
 * also opens a selection box wired to Confirm and Nope. Confirm spends gold and starts the swoosh
 * state, and when the swoosh finishes it grants the next combo and shows a closing line. In
 * talk_sit the NPC returns to idle and unlocks the hero once the current textbox is killed.
 */
#region Using Statements

using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.GameObjects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core;

#endregion

namespace MelneTia.Objects.NPCs
{
    class Samurai : Character
    {
        Textbox textbox;
        SelectionBox selection;
        TextureReader txReader;
        /// <summary>
        /// Set after a purchase. From then on this instance uses the both-combo greeting and offers
        /// no selection box.
        /// </summary>
        bool boughtSomething;

        /// <summary>
        /// 0 nenhum, 1 um combo, 2 os dois combos, usa a save do stage
        /// </summary>
        private int combosKnown 
        {
            // hasSecondCombo counts only together with hasCombo, so a save with only the second
            // flag set reads as 0.
            get
            {
                if(Save.StageSave.saveInfo.hasCombo && Save.StageSave.saveInfo.hasSecondCombo)
                {
                    return 2;
                }
                else if (Save.StageSave.saveInfo.hasCombo)
                {
                    return 1;
                }
                else return 0;
            }
        }

        public Samurai(Vector2 position) : base(Loader.LoadTexture("NPCs/jack"))
        {
            txReader = new TextureReader("./Content/NPCs/jack.txt");

            // Once any combo is owned, the samurai is placed at a fixed spot and the given
            // position is ignored. In either case X is then shifted by 64.
            if (combosKnown != 0)
            {
                position = new Vector2(4734, 464);
            }
            position.X += 64;
            Position = position;
            // Seventeen frame entries, each Point(i, 6), except that Y is replaced by 180 on frame
            // 0 and by 150 on frame 6.
            Point[] swooshFrame = new Point[17];
            for (int i = 0; i < 17; i++)
            {
                swooshFrame[i] = new Point(i, 6);
            }
            swooshFrame[0] = new Point(0, 180);
            swooshFrame[6] = new Point(6, 150);

            var mespadachim_espadada = txReader.GetTxCoords("mespadachim_espadada");
            // The swoosh uses only the upper half of its texture region's height.
            mespadachim_espadada.Height /= 2;

            animation.AddAnimationC("idle", txReader.GetTxCoords("mespadachim_idle"), 2, 180, Animation.LoopType.InfiniteLoop, 0, 9);
            animation.AddAnimationC("standup", txReader.GetTxCoords("mespadachim_levantando"), 4, 6, Animation.LoopType.FixedLastFrame, 0, 9);
            animation.AddAnimationC("swoosh", mespadachim_espadada, 9, swooshFrame, Animation.LoopType.FixedLastFrame, 0, 9);
            animation.AddAnimationC("talk_sit", txReader.GetTxCoords("mespadachim_falando_ajoelhado"), 2, 8, Animation.LoopType.InfiniteLoop, 0, 9);
            animation.AddAnimationC("talk_stand", txReader.GetTxCoords("mespadachim_falando_em_pe"), 2, 8, Animation.LoopType.InfiniteLoop, 0, 9);
            AddState("idle", UpdateIdle);
            AddState("standup", UpdateStand);
            AddState("swoosh", UpdateSwoosh);
            AddState("talk_sit", UpdateTalk);
            ChangeState("idle");

        }

        public override void Initialize()
        {
            Sandbox.Self.objList.Remove(this);
            Sandbox.Self.objList.Insert(0, this);

            base.Initialize();
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 128, 128).CenterOnTopLeft();
        }

        void UpdateIdle()
        {
            if (Controller.IsSelectPressed() && Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds))
            {
                ChangeState("talk_sit");
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                string text = "" ;
                // True only after the village cutscene switch is set and before the second
                // cutscene switch is set. Together with SamuraiComentouPrincesa still false, it
                // gives a one-time sad line that sets that switch and offers no sale.
                bool CutSceneVilaNpcsHappenned = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneVilaNpcsHappenned").value
                && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("CutSceneLagrimasDaMorenaHappened").value;
                Switch SamuraiComentouPrincesa = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("SamuraiComentouPrincesa");
                bool triggerSelect = false;

                if(CutSceneVilaNpcsHappenned && SamuraiComentouPrincesa.value == false)
                {
                    text = GetNpcString("NPC_SAMURAI_TRISTE");
                    Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("SamuraiComentouPrincesa", true);
                }
                else
                {
                    if (boughtSomething || (Save.StageSave.saveInfo.hasCombo && Save.StageSave.saveInfo.hasSecondCombo))
                    {
                        text = GetNpcString("Samurai_BothCombo_1");
                    }
                    else if (Save.StageSave.saveInfo.hasCombo)
                    {
                        text = GetNpcString("Samurai_OneCombo_1");
                    }
                    else
                    {
                        text = GetNpcString("Samurai_NoCombo_1");
                    }
                    // The sale is offered only while fewer than two combos are owned and nothing
                    // has been bought from this instance.
                    if (combosKnown != 2 && !boughtSomething)
                    {
                        selection = new SelectionBox(Confirm, Nope);
                        selection.Position = Position + new Vector2(140, 20);
                        Sandbox.Self.AddObject(selection);
                    }
                    if(combosKnown != 2 && !boughtSomething)
                    {
                        triggerSelect = true;
                    }
                }

                textbox = new Textbox(text, "Left",false, 4);
                textbox.Position = Position + new Vector2(0, -64);
                textbox.CenterTextbox();
                // While the selection box is up, the textbox ignores input, so the choice is made
                // in the selection box.
                textbox.ignoreInput = triggerSelect;
                Sandbox.Self.AddObject(textbox);
            }
        }

        void Confirm()
        {
            // The price is 250 gold for the first combo and 500 for the second. For example, 300
            // gold with no combo leaves 50 after paying, while 300 gold with one combo leads to
            // the no-money reply.
            if (Save.StageSave.saveInfo.gold >= (combosKnown == 0 ? 250 : 500))
            {
                Save.StageSave.saveInfo.gold -= combosKnown == 0 ? 250 : 500;
                ChangeState("swoosh");
                CutSceneManager.TriggerCutscene("CutsceneVilaSamurai", Rectangle.Empty);
                Sandbox.Self.MoveObjectToLayer(this, 3);
                // Both the offer textbox and the selection box are killed, and the swoosh state
                // now drives the sequence.
                textbox.kill = true;
                selection.kill = true;
            }
            else
            {
                textbox.kill = true;
                // The reply replaces the offer text. The state stays talk_sit, so killing this
                // textbox ends the talk.
                textbox = new Textbox(GetNpcString("Samurai_NoMoney"), "Left",false, 4);
                textbox.Position = Position + new Vector2(0, -64);
                textbox.CenterTextbox();
                Sandbox.Self.AddObject(textbox);
            }
        }

        void Nope()
        {
            textbox.kill = true;
            textbox = new Textbox(GetNpcString("Samurai_Nope"), "Left",false, 4);
            textbox.Position = Position + new Vector2(0, -64);
            textbox.CenterTextbox();
            Sandbox.Self.AddObject(textbox);
        }

        void UpdateStand()
        {
        }


        void UpdateSwoosh()
        {
            // Waits for the FixedLastFrame swoosh to finish. The grant goes to hasCombo first and
            // to hasSecondCombo on the next purchase, with achievement 30 awarded for the second.
            if (animation.currentAnimation.isFinished)
            {
                if (!Save.StageSave.saveInfo.hasCombo)
                {
                    Save.StageSave.saveInfo.hasCombo = true;
                }
                else
                {
                    Save.StageSave.saveInfo.hasSecondCombo = true;
                    AchievementSystem.Achieve(30);
                }
                ChangeState("talk_sit");
                boughtSomething = true;
                // combosKnown re-reads the save after the grant. A value of 1 means the first
                // combo was just learned; any other value means both are known now.
                if(combosKnown == 1)
                {
                    textbox = new Textbox(GetNpcString("Samurai_Finished"), "Left",false, 4);
                }
                else
                {
                    textbox = new Textbox(GetNpcString("Samurai_Finished2"), "Left", false, 4);
                }
                textbox.Position = Position + new Vector2(0, -64);
                textbox.CenterTextbox();
                Sandbox.Self.AddObject(textbox);
            }
        }

        void UpdateTalk()
        {
            // Ends the talk once the textbox in use has been killed, whether it holds the
            // greeting, a reply or the closing line.
            if(textbox.kill || textbox == null)
            {
                ChangeState("idle");
                Sandbox.Self.hero.UnlockHero();
            }
        }

        #region StringHelper
        private string GetNpcString(string name)
        {
            return LanguageManager.GetNPCString(name);
        }
        #endregion
    }

}

/*
 * Shows the act-select summary for one world. The constructor builds every icon once from save
 * switches into listObjects: a video icon on the left, each act with a note beneath it, a boss
 * icon, and heart and energy counters. Update moves a cursor over indices -1 (the video icon)
 * through the boss, and moving right is gated by actsBeaten. On select it animates for about 30
 * updates, then either hands a stage to Sandbox or, for -1, closes itself and triggers a cutscene.
 * Back sets kill at once, and the owner that added the summary watches kill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs
{
    public class PrincesaFaseSumario : Object2D
    {
        /// <summary>
        /// Count of acts as passed in. The constructor increments it at its end, so afterwards it
        /// also counts the boss and bounds the cursor.
        /// </summary>
        private int numAtos;
        private List<Object2D> listObjects;
        private int skipInput = 2;
        private Vector2 position;
        private Animation cursor, cursorSelect;
        private Vector2 cursorPosition;
        /// <summary>
        /// Index under the cursor: -1 is the video icon, 0 to numAtos-1 are the acts, and after the
        /// constructor's increment the last index is the boss.
        /// </summary>
        private int currentSelection = 0;
        private Switch worldBeaten;
        private int world;
        private bool animating;
        /// <summary>
        /// Counts updates after select. The transition runs only when the pre-increment value is
        /// exactly 30, so it fires once, on the 31st animating update.
        /// </summary>
        private int countChangeLevel;
        /// <summary>
        /// Holds one switch per act in order, with worldBeaten appended last, so entry k decides
        /// whether the cursor may move right from icon k.
        /// </summary>
        private List<Switch> actsBeaten;
        private bool selected;

        public PrincesaFaseSumario(int numAtos, int world, Vector2 position) : base(null)
        {
            this.world = world;

            this.numAtos = numAtos;
            this.position = position;

            listObjects = new List<Object2D>();
            currentSelection = 0;

            actsBeaten = new List<Switch>();

            var iconeVideo = new Object2D(Loader.LoadTexture("Mapa/icone_video_vazio"))
            {
                Position = this.position + new Vector2(-23, 12)
            };

            
            worldBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("world" + world + "Beaten");
            
            var vila6Beaten = Save.StageSave.saveInfo.globalSwitches.GetSwitch("Miniboss10Beaten").value;

            // The flag is read from Save.StageSave, but the key is written into CurrentSave. The
            // concatenation joins 10 and 2 into "act102Beaten", the same key the loop below builds
            // for world 10, act 2.
            if(vila6Beaten)
                Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act" + 10 + 2 + "Beaten", true);

            listObjects.Add(iconeVideo);

            // Each act adds two icons: the act at x = 23*i and its note 23 lower. With three acts
            // they sit at x 0, 23 and 46.
            for (int i = 0; i < numAtos; i++)
            {
                var dataAct = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act" + world + (i + 1) + "Beaten");
                actsBeaten.Add(dataAct);

                // An act is unlocked when it or the act before it is beaten, or when it is the
                // first act; the ternary keeps index 0 from reading index -1. Example: act 1
                // beaten and act 2 not gives act 2 full alpha and act 3 alpha 0.6.
                var unlocked = actsBeaten[i].value || actsBeaten[i - 1 < 0 ? 0 : i - 1].value || i == 0;
                var actCompletion = dataAct.value ? "_azul" : "_vazio";

                var atosModel = new Object2D(Loader.LoadTexture("Mapa/icone_" + (i + 1) + actCompletion))
                {
                    Position = this.position + new Vector2(23 * i, 0),
                    alpha = unlocked ? 1 : .6f
                };

                var notesState = "_amarela";
                var played = true;

                // The note is yellow only when all three switches MN0 to MN2 for this world and
                // act are set; any false one leaves played false. Act 1 of world 8 instead follows
                // whether that act is beaten.
                for (int j = 0; j < 3; j++)
                {
                    if (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A" + (i + 1) + "MN" + j).value)
                        played = false;
                }

                if(world == 8 && i == 0)
                    played = actsBeaten[i].value;

                //Modifica a nota caso os requisitos para obtê-la não tiverem sido preenchidos
                if (!played)
                    notesState = "_vazia";
                
                var atos = new Object2D(Loader.LoadTexture("Mapa/icone_nota" + notesState))
                {
                    Position = this.position + new Vector2(23 * i, 23),
                    alpha = unlocked ? 1 : .6f
                };

                listObjects.Add(atosModel);
                listObjects.Add(atos);
            }
            
            
            //Plata final
            var bossModel = new Object2D(Loader.LoadTexture("Mapa/boss_" + (worldBeaten.value ? "azul" : "vazio")));

            bossModel.Position = this.position + new Vector2(23 * numAtos, 12);
            // Last() still refers to the final act here, because worldBeaten is appended only
            // afterwards. numAtos must be at least 1, since Last() throws on an empty list.
            bossModel.alpha = actsBeaten.Last().value ? 1 : 0.6f;

            listObjects.Add(bossModel);

            actsBeaten.Add(worldBeaten);

            //Coração
            var numHearts = 0;

            // Hearts count the pieces from acts 1 and 3, plus act 2 only in world 7. World 5 then
            // shows 2 when it has 1, and every world is capped at 2, so world 7 with all three
            // pieces loads icone_coracao_2.
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A1_HeartPiece").value)
                numHearts++;

            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A3_HeartPiece").value)
                numHearts++;

            if(world == 7 && Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A2_HeartPiece").value)
                numHearts++;

            if (world == 5 && numHearts == 1)
                numHearts = 2;

            if (numHearts > 2)
                numHearts = 2;

            Texture2D currentTexture;

            // If the lower-case asset is missing, the load is retried with a capitalised first
            // letter. A missing second file, or any other exception, propagates.
            try
            {
                currentTexture = Loader.LoadTexture("Mapa/icone_coracao_" + numHearts);
            }
            catch (System.IO.FileNotFoundException)
            {
                currentTexture = Loader.LoadTexture("Mapa/Icone_coracao_" + numHearts); // Iniciais em caixa maiúscula 
            }

            var heartModel = new Object2D(currentTexture)
            {
                Position = this.position + new Vector2(-46, 11)
            };

            listObjects.Add(heartModel);

            //Energia
            var numEnergies = 0;

            // Energy counts the pieces from acts 2 and 3, plus act 1 in world 7, capped at 2. Its
            // icon sits one slot right of the boss.
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A2_EnergyPiece").value)
                numEnergies++;

            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A3_EnergyPiece").value)
                numEnergies++;

            if(world == 7 && Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A1_EnergyPiece").value)
                numEnergies++;

            if (numEnergies > 2)
                numEnergies = 2;

            var energyModel = new Object2D(Loader.LoadTexture("Mapa/icone_energia_" + numEnergies))
            {
                Position = this.position + new Vector2(23 * (numAtos + 1), 11)
            };

            listObjects.Add(energyModel);

            //animcao
            cursor = new MelneTia.Core.Animation(Loader.LoadTexture("Mapa/cursor"));
            // The cursor sheet is six frames wide. Idle holds frame 0 for five steps and then
            // plays frames 1 to 5, while enfiando shows only frame 0.
            cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new[] {0, 0, 0, 0, 0, 1, 2, 3, 4, 5},
                6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new[] {0}, 6,
                Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);

            cursor.SetAnimation("idle");

            //select animação
            cursorSelect = new MelneTia.Core.Animation(Loader.LoadTexture("Mapa/cursor select"));
            cursorSelect.AddAnimationC("idle", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2,
                Animation.LoopType.InfiniteLoop, -1, 0, 0, 0);
            cursorSelect.AddAnimationC("enfiando", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2,
                Animation.LoopType.FixedLastFrame, -1, 0, 0, 0);

            cursorSelect.SetAnimation("idle");

            // Width / 12 is half of one of the six frames, and Y is the bottom edge, so the
            // cursor's base is drawn at cursorPosition. cursorSelect reuses this origin.
            cursor.origin.X = cursor.spriteSheet.Width / 12;
            cursor.origin.Y = cursor.spriteSheet.Height;

            cursorSelect.origin = cursor.origin;

            cursorPosition = this.position;
            cursorPosition.Y -= 8;

            // From here numAtos - 1 is the boss index, which is both the right-hand clamp in
            // Update and the index of the worldBeaten entry in actsBeaten.
            this.numAtos++; //boss

        }

        public override void Update(GameTime gameTime)
        {
            // Only one animation advances at a time: the cursor while idle, and cursorSelect once
            // select has switched both to enfiando. Both are still drawn.
            if (cursor.currentAnimation.name == "idle")
                cursor.Update();
            else
                cursorSelect.Update();

            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Update(gameTime);
            }

            if (!animating)
            {
                // X is 23 per icon plus 1, so at -1 it is -22, beside the video icon at -23.
                cursorPosition.X = position.X + 23 * currentSelection + 1;

                // skipInput starts at 2, so the first two updates after the summary is added read
                // no keys.
                if (skipInput <= 0)
                {
                    int cs;

                    if (Controller.KeyPressed(KeyAction.Command.RIGHT))
                    {
                        // Moving right needs the current act beaten, or the cursor on the video
                        // icon. From the boss, the Min clamp keeps the index in place even when
                        // the world is beaten.
                        if (currentSelection < 0 || actsBeaten[currentSelection].value)
                        {
                            currentSelection = cs = currentSelection + 1;
                            currentSelection = MathHelper.Min(cs, numAtos - 1);
                            SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                        }
                    }

                    if (Controller.KeyPressed(KeyAction.Command.LEFT))
                    {
                        currentSelection = cs = currentSelection - 1;
                        currentSelection = MathHelper.Max(cs, -1);
                        SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    }

                    if (Controller.IsSelectPressed())
                    {
                        animating = true;
                        cursor.SetAnimation("enfiando");
                        cursorSelect.SetAnimation("enfiando");
                        SoundManager.PlaySound("Confirm 1", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    }

                    if (Controller.IsBackPressed())
                    {
                        kill = true;
                        SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                        return;
                    }
                }
                else
                {
                    skipInput--;
                    return;
                }

            }
            else
            {
                cursorPosition.Y = cursorPosition.Y.StepTowards(position.Y + 23, 6);

                // Before the 31st update the cursor Y is stepped toward the note row at position.Y
                // + 23 with StepTowards and 6.
                if (countChangeLevel++ == 30)
                {
                    if (currentSelection != -1) //Selecção de stage
                    {
                        Save.CurrentSave = Save.StageSave;
                        Save.SaveGame();

                        // nextStage is 1-based: selection 0 starts stage 1, and with three acts
                        // the boss at index 3 starts stage 4.
                        Sandbox.Self.nextStage = currentSelection + 1;
                        Sandbox.Self.nextWorld = world;
                        Sandbox.Self.checkPoint = 0;
                        Sandbox.Self.changingStage = true;
                        Sandbox.Self.drawAlpha = -6;
                        selected = true;
                    }
                    else
                    {
                        // Uses the bounds that PrincesaVila.Initialize stored in its static
                        // CutsceneCheckBounds.
                        kill = true;
                        CutSceneManager.TriggerCutscene(typeof(CutSceneVilaPrincesaPositioning).Name, PrincesaVila.CutsceneCheckBounds);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Icons draw in insertion order, with the cursor and its select overlay on top at the
            // same point.
            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Draw(spriteBatch);
            }

            cursor.Draw(spriteBatch, cursorPosition);
            cursorSelect.Draw(spriteBatch, cursorPosition);
        }

    }
}

/*
 * Builds and runs the act-selection strip for one world on the map. The constructor reads save
 * switches to lay out an icon for each act, note icons, a boss icon, an optional miniboss icon,
 * and heart and energy icons. It also records one "beaten" switch for each selectable slot, in
 * slot order. Update moves a cursor across those slots and lets it advance only past beaten ones.
 * After the player confirms, it plays a short drop animation, hands the chosen world and stage to
 * the Map and saves. Draw renders the icons, then both cursor layers at the same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes
{
    public class FaseSumario
    {
        /// <summary>
        /// Holds the act count passed in. The end of the constructor increments it by one, so
        /// afterwards it also covers the boss slot.
        /// </summary>
        int numAtos;
        List<Object2D> listObjects;
        Vector2 position;
        Map map;
        Animation cursor, cursorSelect;
        Vector2 cursorPosition;
        int currentSelection;
        int world;
        Switch worldBeaten, minibossBeaten;
        bool animating;
        int countChangeLevel;
        /// <summary>
        /// Holds one switch per cursor slot, in slot order: each act, then the miniboss if beaten,
        /// then the world boss. Update reads it to decide whether the cursor may move right.
        /// </summary>
        List<Switch> actsBeaten;
        bool selected;

        public FaseSumario(int numAtos, int world, Vector2 position, Map map)
        {
            this.map = map;
            this.world = world;
            this.numAtos = numAtos;
            this.position = position;
            listObjects = new List<Object2D>();
            currentSelection = 0;
            actsBeaten = new List<Switch>();
            worldBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("world" + world + "Beaten");
            minibossBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("Miniboss" + world + "Beaten");
            // Horizontal shift applied to every icon. It is 11 pixels when the miniboss icon is
            // absent and 0 when it is shown; world 8 subtracts a further 11, so world 8 without
            // the miniboss ends at 0.
            Vector2 extraPos;
            if (minibossBeaten.value)
                extraPos = new Vector2(0, 0);
            else
                extraPos = new Vector2(11, 0);

            if (world == 8)
                extraPos -= new Vector2(11, 0);
            for (int i = 0; i < numAtos; i++)
            {
                Switch currAct = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act" + world + (i + 1) + "Beaten");
                actsBeaten.Add(currAct);
                // Because && binds tighter than ?:, an act is dimmed only when it is unbeaten, the
                // previous act is unbeaten and it is not the first. For example,
                // beaten/unbeaten/unbeaten acts get alphas 1, 1 and 0.6. Index i-1 always exists
                // here because the previous act was added on the last pass.
                bool active = !actsBeaten[i].value && (!actsBeaten[(i - 1) < 0 ? 0 : (i - 1)].value && i != 0) ? false : true;
                string act;
                if (currAct.value)
                    act = "_azul";
                else
                    act = "_vazio";

                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_" + (i + 1) + act, Loader.ContentGroup.LEVEL))
                {
                    // Acts sit 23 pixels apart on the top row; the note icon goes on the row below
                    // at y 23.
                    Position = position + new Vector2(23 * i, 0) + extraPos,
                    alpha = active ? 1 : .6f
                });

                string nota = "_amarela";
                bool allStars = true;
                int totalCount = 3;
                // Checks the act's three note switches; totalCount ends at 3 minus the number of
                // unset ones.
                for (int j = 0; j < 3; j++)
                {
                    Switch currNote = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A" + (i + 1) + "MN" + j);
                    if (!currNote.value)
                    {
                        totalCount--;
                        allStars = false;
                    }
                }
                // In world 8 the first act's note icon depends only on whether the act is beaten.
                // An unbeaten act therefore falls through to the empty icon even if totalCount is
                // still 3.
                if (world == 8 && i == 0)
                {
                    allStars = actsBeaten[i].value;
                }
                // A count of 2 or 1 picks the numbered icon and any other count picks the empty
                // one; only a full set keeps the yellow icon.
                if (!allStars)
                {
                    if (totalCount == 2)
                        nota = "_2";
                    else if (totalCount == 1)
                        nota = "_1";
                    else
                        nota = "_vazia";
                }

                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_nota" + nota, Loader.ContentGroup.LEVEL))
                {
                    Position = position + new Vector2(23 * i, 23) + extraPos,
                    alpha = active ? 1 : .6f
                });
            }
            string boss;
            if (worldBeaten.value)
                boss = "_azul";
            else
                boss = "_vazio";
            Object2D newObj = new Object2D(Loader.LoadTexture("Mapa/boss" + boss, Loader.ContentGroup.LEVEL));
            // The boss goes one slot past the last act, or two slots when the miniboss icon takes
            // the slot before it. With 3 acts and the miniboss beaten, that puts the miniboss at x
            // 69 and the boss at x 92, both at y 12 between the two rows.
            newObj.Position = position + new Vector2(23 * numAtos + (minibossBeaten.value ? 23 : 0), 12) + extraPos;
            // Last() is still the final act's switch here, because the miniboss and world switches
            // are appended later; it throws if numAtos is 0.
            newObj.alpha = actsBeaten.Last().value ? 1 : .6f;
            listObjects.Add(newObj);

            if (minibossBeaten.value)
            {
                Object2D bossM = new Object2D(Loader.LoadTexture("Mapa/bossm_azul", Loader.ContentGroup.LEVEL));
                bossM.Position = position + new Vector2(23 * numAtos, 12) + extraPos;
                bossM.alpha = actsBeaten.Last().value ? 1 : .6f;
                listObjects.Add(bossM);
                // The miniboss switch is appended before the world switch, so slot order matches
                // the icons from left to right.
                actsBeaten.Add(minibossBeaten);
            }
            actsBeaten.Add(worldBeaten);
            // Heart pieces come from acts 1 and 3, plus act 2 in world 7. The count is clamped to
            // 2, and in world 5 a single piece is shown as 2.
            int numPieces = 0;
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A1_HeartPiece").value)
                numPieces++;
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A3_HeartPiece").value)
                numPieces++;
            if (world == 7 && Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A2_HeartPiece").value)
                numPieces++;
            if (world == 5 && numPieces == 1)
                numPieces = 2;
            if (numPieces > 2)
                numPieces = 2;
            Texture2D coracaoIcon;
            // Falls back to a capitalised asset name if the lower-case one is not found; a failure
            // on the second name is not caught.
            try
            {
                coracaoIcon = Loader.LoadTexture("Mapa/icone_coracao_" + numPieces, Loader.ContentGroup.LEVEL);
            }
            catch (System.IO.FileNotFoundException)
            {
                coracaoIcon = Loader.LoadTexture("Mapa/Icone_coracao_" + numPieces, Loader.ContentGroup.LEVEL);
            }
            // World 8 shows no heart or energy icons; elsewhere they sit one slot left of the
            // first act.
            if (world != 8)
                listObjects.Add(new Object2D(coracaoIcon) { Position = position + new Vector2(-23, 0) + extraPos });
            // Energy pieces come from acts 2 and 3, plus act 1 in world 7, clamped to 2.
            int numPiecesEnergy = 0;
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A2_EnergyPiece").value)
                numPiecesEnergy++;
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A3_EnergyPiece").value)
                numPiecesEnergy++;
            if (world == 7 && Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A1_EnergyPiece").value)
                numPiecesEnergy++;
            if (numPiecesEnergy > 2)
                numPiecesEnergy = 2;
            if (world != 8)
                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_energia_" + numPiecesEnergy, Loader.ContentGroup.LEVEL)) { Position = position + new Vector2(-23, 23) + extraPos });
            cursor = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
            // The cursor sheet is one row of 6 frames. Idle holds frame 0 for five steps, then
            // plays frames 1 to 5.
            cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop);
            cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop);
            cursor.SetAnimation("idle");

            cursorSelect = new Animation(Loader.LoadTexture("Mapa/cursor select", Loader.ContentGroup.LEVEL));
            // The selection sheet is a 4 by 5 grid of 20 frames. The confirm variant stops on its
            // last frame instead of looping.
            cursorSelect.AddAnimationC("idle", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Animation.LoopType.InfiniteLoop);
            cursorSelect.AddAnimationC("enfiando", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Animation.LoopType.FixedLastFrame);
            cursorSelect.SetAnimation("idle");


            // Width / 12 is half of one frame's width (frames are Width / 6), and the full height
            // puts the sprite's bottom at cursorPosition. Subtracting extraPos from the origin
            // shifts the drawn sprite by +extraPos, which is why cursorPosition itself never adds
            // extraPos.
            cursor.origin.X = cursor.spriteSheet.Width / 12 - extraPos.X;
            cursor.origin.Y = cursor.spriteSheet.Height - extraPos.Y;
            cursorSelect.origin = cursor.origin;
            cursorPosition = this.position;
            // The cursor starts 8 pixels above the strip; the confirm animation later moves it
            // down.
            cursorPosition.Y -= 8;

            // From here numAtos equals the boss slot's index when there is no miniboss slot;
            // Update uses it as the right-hand limit.
            this.numAtos++;
        }

        public void Update(GameTime gameTime)
        {
            // Only one cursor layer animates at a time: the plain cursor while idle, the selection
            // layer once the player confirms.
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
                if (Controller.KeyPressed(KeyAction.Command.RIGHT))
                {
                    // Moving right requires the current slot's switch to be set, so the cursor
                    // cannot pass an unbeaten act.
                    if (actsBeaten[currentSelection].value)
                    {
                        // With 5 slots the limit is numAtos, otherwise numAtos - 1. For example, 3
                        // acts plus the miniboss gives slots 0 to 4, and 3 acts without it gives 0
                        // to 3; in both cases the last slot is the boss.
                        currentSelection = Math.Min(++currentSelection, numAtos - (actsBeaten.Count == 5 ? 0 : 1));
                        SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                    }
                }
                if (Controller.KeyPressed(KeyAction.Command.LEFT))
                {
                    currentSelection = Math.Max(--currentSelection, 0);
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }
                // The slot's x is recomputed every frame from the 23-pixel spacing.
                cursorPosition.X = position.X + 23 * (currentSelection) + 1;
                if (Controller.IsSelectPressed())
                {
                    animating = true;
                    cursor.SetAnimation("enfiando", false);
                    cursorSelect.SetAnimation("enfiando", false);
                    SoundManager.PlaySound("Confirm 1", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }
                if (Controller.IsBackPressed())
                {
                    map.mapState = Map.MapState.OnMap;
                    SoundManager.PlaySound("Cancel", false, ChannelGroupManager.GlobalSound).setVolume(.45f);
                }
            }
            else
            {
                // After confirmation, the cursor drops 6 pixels per frame toward the icon row at
                // position.Y + 23.
                cursorPosition.Y = ExtensionMethods.StepTowards(cursorPosition.Y, position.Y + 23, 6);
                // The post-increment makes this true exactly once, on the 31st confirmed frame.
                // Later frames keep counting past 30, so the level change does not fire again.
                if (countChangeLevel++ == 30)
                {
                    map.transitioningOut = true;
                    map.nextScene = "stage";
                    // With 5 slots (e.g. 3 acts, miniboss, boss), slot 3 becomes stage 6 and slot
                    // 4 becomes stage 4. Every other case uses slot + 1, so the boss after 3 acts
                    // without a miniboss is stage 4.
                    if (actsBeaten.Count == 5)
                    {
                        if (currentSelection == 3)
                        {
                            map.nextStage = currentSelection + 3;
                        }
                        else if (currentSelection == 4)
                        {
                            map.nextStage = currentSelection;
                        }
                        else
                        {
                            map.nextStage = currentSelection + 1;
                        }
                    }
                    else
                    {
                        map.nextStage = currentSelection + 1;
                    }
                    map.nextWorld = world;
                    selected = true;
                    // Saving runs only after every destination field on the map has been set.
                    map.SaveStuff();
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Draw(spriteBatch);
            }
            cursor.Draw(spriteBatch, cursorPosition);
            cursorSelect.Draw(spriteBatch, cursorPosition);
        }
    }
}

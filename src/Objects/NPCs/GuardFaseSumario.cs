/*
 * Shows an act-selection strip for one world and turns the player's choice into a stage change.
 * The constructor reads the save switches to build the icons: one act icon per act, a note icon
 * under each, and a boss icon at the end. It also fills actsBeaten, which Update uses to decide
 * whether the cursor may move right. While not animating, Update moves the cursor on LEFT/RIGHT,
 * closes the strip on back and starts the confirm animation on select. Thirty-one animating frames
 * later it copies StageSave into CurrentSave, saves, and tells Sandbox which stage and world to
 * load.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Objects.NPCs
{
    /// <summary>
    /// Icons are spaced 23 pixels apart horizontally, so slot i sits at position.X + 23 * i.
    /// </summary>
    public class GuardFaseSumario : Object2D
    {
        int numAtos;
        List<Object2D> listObjects;
        Vector2 position;
        Animation cursor;
        Animation cursorSelect;
        Vector2 cursorPosition;
        int currentSelection;
        Switch worldBeaten;
        int world;
        bool animating;
        int countChangeLevel;
        List<Switch> actsBeaten;
        bool selected;
        /// <summary>
        /// Frames left to ignore input after creation, so a press on the opening frames is not read
        /// as a menu command.
        /// </summary>
        int skipInput = 2;
        public GuardFaseSumario(int numAtos, int world, Vector2 position) : base(null)
        {
            Console.WriteLine("criou");
            this.world = world;
            this.numAtos = numAtos;
            this.position = position;
            listObjects = new List<Object2D>();
            currentSelection = 0;
            actsBeaten = new List<Switch>();

            // String concatenation builds keys such as "world3Beaten" for world 3; the same scheme
            // gives "act32Beaten" for act 2 of world 3.
            worldBeaten = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("world" + world + "Beaten");
            // "act"+10+2 concatenates to "act102Beaten", so beating Miniboss10 in the stage save
            // marks act 2 of world 10 as beaten in the current save.
            if(Save.StageSave.saveInfo.globalSwitches.GetSwitch("Miniboss10Beaten").value)
            {
                Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act"+10+2+"Beaten", true);
            }
            for(int i = 0; i < numAtos; i++)
            {
                Switch act = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("act" + world + (i + 1) + "Beaten");
                actsBeaten.Add(act);

                // An act is shown at full alpha if it or the previous act is beaten, or if it is
                // the first act; for i = 0 the index clamps to 0 instead of -1.
                bool unlocked = actsBeaten[i].value || actsBeaten[i - 1 < 0 ? 0 : i - 1].value || i == 0;

                string add = act.value ? "_azul" : "_vazio";
                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_" + (i + 1) + add)) { Position = this.position + new Vector2(23 * i, 0), alpha = unlocked ? 1 : 0.6f }); 

                string nota = "_amarela";
                bool notasPegas = true;
                // The note icon is yellow only if all three switches F{world}A{act}MN0..MN2 are
                // set; any one missing makes it empty.
                for (int x = 0; x < 3; x++)
                {
                    if (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("F" + world + "A" + (i + 1) + "MN" + x).value)
                    {
                        notasPegas = false;
                    }
                }
                // For the first act of world 8, the note icon follows whether that act is beaten
                // rather than the three note switches.
                if(world == 8 && i == 0)
                {
                    notasPegas = actsBeaten[i].value;
                }
                if (!notasPegas)
                {
                    nota = "_vazia";
                }
                listObjects.Add(new Object2D(Loader.LoadTexture("Mapa/icone_nota" + nota)) { Position = this.position + new Vector2(23 * i, 23), alpha = unlocked ? 1 : 0.6f });
            }

            Object2D worldObject = new Object2D(Loader.LoadTexture("Mapa/boss_" + (worldBeaten.value? "azul" : "vazio")));
            worldObject.Position = this.position + new Vector2(23 * numAtos, 12);
            // The boss icon sits 12 pixels lower than the act icons and is dimmed until the last
            // act is beaten.
            worldObject.alpha = actsBeaten.Last().value ? 1 : 0.6f;
            listObjects.Add(worldObject);

            // After this, actsBeaten has numAtos + 1 entries; the last one is the boss slot, so
            // the RIGHT check in Update can index every cursor position.
            actsBeaten.Add(worldBeaten);

            cursor = new Animation(Loader.LoadTexture("Mapa/cursor"));
            // Each frame is one sixth of the sheet width; the idle sequence holds frame 0 for five
            // steps before playing frames 1 to 5.
            cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height,
                new int[10] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop);
            cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height,
                new int[1] { 0 }, 6, Animation.LoopType.InfiniteLoop);
            cursor.SetAnimation("idle", false);

            cursorSelect = new Animation(Loader.LoadTexture("Mapa/cursor select"));
            cursorSelect.AddAnimationC("idle", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 
                20, 2, Animation.LoopType.InfiniteLoop, -1);
            cursorSelect.AddAnimationC("enfiando", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5,
                20, 2, Animation.LoopType.FixedLastFrame, -1);
            cursorSelect.SetAnimation("idle", false);

            // Frames are width/6 wide, so width/12 is the middle of one frame; with Y at the full
            // height, the cursor is anchored at its bottom centre.
            cursor.origin.X = cursor.spriteSheet.Width / 12;
            cursor.origin.Y = cursor.spriteSheet.Height;
            cursorSelect.origin = cursor.origin;

            cursorPosition = this.position;
            cursorPosition.Y -= 8;

            // The increment adds the boss icon as a selectable slot: with 3 acts, numAtos becomes
            // 4 and the cursor index can reach 3.
            this.numAtos++;
        }

        public override void Update(GameTime gameTime)
        {
            // Only one cursor animation advances per frame: the plain cursor while idle, the
            // select cursor once selection has started.
            if(cursor.currentAnimation.name == "idle")
            {
                cursor.Update();
            }
            else
            {
                cursorSelect.Update();
            }
            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Update(gameTime);
            }
            if (!animating)
            {
                cursorPosition.X = position.X + 23 * currentSelection + 1;

                if (skipInput <= 0)
                {
                    if (Controller.KeyPressed(KeyAction.Command.RIGHT))
                    {
                        // Moving right is allowed only when the slot under the cursor is beaten,
                        // so the cursor cannot pass the first unbeaten act.
                        if (currentSelection < 0 || actsBeaten[currentSelection].value)
                        {
                            currentSelection = Math.Min(++currentSelection, numAtos - 1);
                            SoundManager.PlaySound("Selection").setVolume(0.45f);
                        }
                    }
                    if (Controller.KeyPressed(KeyAction.Command.LEFT))
                    {
                        currentSelection = Math.Max(--currentSelection, 0);
                        SoundManager.PlaySound("Selection").setVolume(0.45f);
                    }
                    if (Controller.IsSelectPressed())
                    {
                        animating = true;
                        cursor.SetAnimation("enfiando", false);
                        cursorSelect.SetAnimation("enfiando", false);
                        SoundManager.PlaySound("Confirm 1").setVolume(0.45f);
                        selected = true;
                    }
                    if (Controller.IsBackPressed())
                    {
                        kill = true;
                        SoundManager.PlaySound("Cancel").setVolume(0.45f);
                        return;
                    }
                }
                else skipInput--;
            }
            else
            {
                // Once a slot is chosen, the cursor slides down toward the icon row at 6 pixels
                // per frame.
                cursorPosition.Y = cursorPosition.Y.StepTowards(position.Y + 23, 6f);
                cursor.alpha = 0;
                // The post-increment compares the old value, so the stage change fires on the 31st
                // animating frame and only once.
                if (countChangeLevel++ == 30)
                {
                    // Slot index maps to stage index + 1: slot 0 loads stage 1 and slot 2 loads
                    // stage 3, while slot 1 loads stage 4 instead of 2.
                    if(currentSelection != 1)
                    {

                        Save.CurrentSave = Save.StageSave;
                        Save.SaveGame();
                        Sandbox.Self.nextStage = currentSelection + 1;
                        Sandbox.Self.nextWorld = world;
                        Sandbox.Self.checkPoint = 0;
                        Sandbox.Self.changingStage = true;
                        Sandbox.Self.drawAlpha = -6;
                        selected = true;
                    }
                    else
                    {
                        Save.CurrentSave = Save.StageSave;
                        Save.SaveGame();
                        Sandbox.Self.nextStage = 4;
                        Sandbox.Self.nextWorld = world;
                        Sandbox.Self.checkPoint = 0;
                        Sandbox.Self.changingStage = true;
                        Sandbox.Self.drawAlpha = -6;
                        selected = true;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < listObjects.Count(); i++)
            {
                listObjects[i].Draw(spriteBatch);
            }
            // The plain cursor is hidden once selection starts; the select cursor is drawn in
            // every frame.
            if(!animating)cursor.Draw(spriteBatch, cursorPosition);
            cursorSelect.Draw(spriteBatch, cursorPosition);

        }
    }
}

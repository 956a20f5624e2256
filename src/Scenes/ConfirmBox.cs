/*
 * Shows a yes/no prompt over the pause menu and carries out the answer. Pause creates one instance
 * in Start, calls Update while in the ConfirmExit state and draws it from DrawOptions. Answering
 * no sends Pause back to Open, while yes writes the save and sets Pause.transitioningOut, after
 * which Pause.Update changes the scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelneTia.Core;
using static MelneTia.Scenes.Pause;
using BmFont;
using MelneTia.Engine;
using MelneTia.Core.SceneManagement;
using MelneTia.HUD;

namespace MelneTia.Scenes
{
    class ConfirmBox
    {
        Texture2D bg;
        Animation sword;
        Vector2 swordPosition;
        Vector2 swordOffset;
        /// <summary>
        /// Starts false, so the prompt opens on no. Nothing resets it, so a later prompt from the
        /// same Pause keeps the last answer.
        /// </summary>
        bool yesSelected;
        Pause pause;

        public ConfirmBox(Pause pause)
        {
            // World 0 gets its own box texture, and every other world shares the other one.
            if (Sandbox.Self.currentWorld != 0)
            {

            bg = Loader.LoadLanguageDependentTexture("Pause/Confirm/caixa_pagina", Loader.ContentGroup.LEVEL);
            }
            else
            {

            bg = Loader.LoadLanguageDependentTexture("Pause/Confirm/caixa_pagina_vila", Loader.ContentGroup.LEVEL);
            }
            sword = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
            // Frames are sixths of the sheet width. Frame 0 is listed five times so the cursor
            // rests before playing frames 1 to 5.
            sword.AddAnimationC("idle", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0,0,0,0,0,1,2,3,4,5}, 6);
            sword.AddAnimationC("enfiando", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0 }, 6);
            sword.SetAnimation("idle");
            swordPosition = Vector2.Zero;
            sword.rotation = MathHelper.ToRadians(-90);
            swordOffset = new Vector2(-1, 16);
            this.pause = pause;
        }

        public void Update()
        {
            sword.Update();

            // With only two answers, left and right both just flip the choice.
            if (Controller.KeyPressed(KeyAction.Command.LEFT) || Controller.KeyPressed(KeyAction.Command.RIGHT))
            {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                yesSelected = !yesSelected;
            }
            if (Controller.IsSelectPressed())
            {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                if (yesSelected)
                {
                    OnYes();
                }
                else
                {
                    OnNope();
                }
            }

            // Back always answers no, whichever answer is highlighted.
            if (Controller.IsBackPressed())
            {
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);

                OnNope();
            }
        }

        public void OnYes()
        {
            ChannelGroupManager.SceneSound.setPaused(false);
            ChannelGroupManager.SceneMusic.setPaused(false);

            // Outside world 0 the slot is reloaded from storage, so stage progress is dropped
            // except gold. Gold is copied over from StageSave before StageSave is replaced by a
            // copy of the reloaded data. In world 0 the stage data is kept instead, by copying it
            // into CurrentSave.
            if (Sandbox.Self.currentWorld != 0)
            {
                Save.LoadGame(Save.CurrentSave.saveSlot);
                Save.CurrentSave.saveInfo.gold = Save.StageSave.saveInfo.gold;
                Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                Save.SaveGame();

            }
            else
            {
                Save.CurrentSave.saveInfo = Save.StageSave.saveInfo.Clone();
                Save.SaveGame();
            }

            // From here Pause.Update ignores menu input and switches scene when its transition
            // completes.
            pause.transitioningOut = true;

            ControllToolTip.Hide();
        }

        public void OnNope()
        {
            pause.currentState = State.Open;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawCentered(bg, new Vector2(426, 180), Color.White);

            // x 324 marks yes and 412 marks no, at a fixed y of 205.
            swordPosition = new Vector2(yesSelected ? 324 : 412, 205);
            sword.Draw(spriteBatch, swordPosition + swordOffset);

        }
    }
}

/*
 * A yes/no prompt drawn as a language-dependent panel with a bracket marker over the current
 * choice. After a short input delay, Up or Down toggles the choice. The select input then plays a
 * sound, invokes the matching callback passed to the constructor, and marks the box for removal so
 * a callback fires only once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.GameObjects
{
    class SelectionBox : Object2D
    {
        Texture2D bracket;
        /// <summary>
        /// Starts false, so the No option is highlighted first.
        /// </summary>
        bool selectedYes;

        Action OnSelectYes;
        Action OnSelectNo;

        /// <summary>
        /// Counts down by one per Update, and input is ignored until it reaches zero, i.e. for the
        /// first five updates.
        /// </summary>
        int selectCooldown = 5;

        public SelectionBox(Action OnSelectYes, Action OnSelectNo)
            : base(Loader.LoadLanguageDependentTexture("Hud/selection", Loader.ContentGroup.LEVEL))
        {
            this.OnSelectYes = OnSelectYes;
            this.OnSelectNo = OnSelectNo;
            bracket = Loader.LoadTexture("Hud/colchetes", Loader.ContentGroup.LEVEL);
            spriteLayer = 4;
        }

        public override void CalculateCollisionBounds() { }

        public override void Update(GameTime gameTime)
        {
            if (selectCooldown > 0)
            {
                selectCooldown--;
                return;
            }

            if (Controller.KeyPressed(KeyAction.Command.UP) || Controller.KeyPressed(KeyAction.Command.DOWN))
            {
                SoundManager.PlaySceneSoundFX("Selection", false).setVolume(0.5f);
                selectedYes = !selectedYes;
            }

            // The kill check keeps a second press, made before the box is removed, from invoking a
            // callback again.
            if (Controller.IsSelectPressed() && !kill)
            {
                if (selectedYes)
                {
                    SoundManager.PlaySceneSoundFX("Confirm 2", false).setVolume(0.5f);
                    OnSelectYes();
                }
                else
                {
                    SoundManager.PlaySceneSoundFX("Cancel", false).setVolume(0.5f);
                    OnSelectNo();
                }
                kill = true;
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            // The bracket sits 18 pixels up and left of the panel and drops 20 pixels for No: at
            // Position (100, 50) it draws at (82, 32) for Yes and at (82, 52) for No.
            spriteBatch.Draw(bracket, new Vector2(Position.intX() - 18, Position.intY() - 18 + (selectedYes ? 0 : 20)), Color.White);
        }
    }
}

/*
 * Implements a sprite button that shrinks when clicked, then restores its size and runs its stored
 * action after a short countdown. Update drives this each frame: it first advances any pending
 * countdown, then polls Clicked to detect a new click.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MelneTia.Core
{
    class Button : Object2D
    {
        /// <summary>
        /// Updates left before a shrunk button restores its scale and fires; set back to 6 after
        /// each firing.
        /// </summary>
        private int contador;

        public delegate void ButtonAction(object parameter);
        private ButtonAction onClickButton;
        private Object parameter;

        public Button(Texture2D textura) : base (textura)
        {
            this.contador = 6;
        }

        public Button(Texture2D texture, ButtonAction action, object parameter)
            : this(texture)
        {
            this.onClickButton += action;
            this.parameter = parameter;
        }

        public void blinkarBotao()
        {
            this.ScaleX = 0.8f;
            this.ScaleY = 0.8f;
        }

        public override bool Clicked()
        {
            var clicked = base.Clicked();

            if (clicked)
                this.blinkarBotao();

            return clicked;
        }

        public override void Update(GameTime gameTime)
        {
            // A shrunk scale marks a pending click. A click seen in frame N counts down in frames
            // N+1 through N+6 and fires in N+6. Clicking again while shrunk does not restart the
            // count.
            if (ScaleY < 1)
            {
                this.contador--;

                if (contador == 0)
                {
                    this.ScaleX = 1f;
                    this.ScaleY = 1f;
                    this.contador = 6;
                    if (onClickButton != null)
                    {
                        onClickButton(this.parameter);
                    }   
                }
            }

            // Polled after the countdown, so a new click starts counting on the next Update.
            this.Clicked();

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}

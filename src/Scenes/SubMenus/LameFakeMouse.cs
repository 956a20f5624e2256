/*
 * A pointer driven by direction keys: it moves one pixel per Update while a key is held, a select
 * press invokes the supplied callback, and Draw renders it as a small arrow of lines.
 */
using MelneTia.Core;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MelneTia.Scenes.SubMenus
{
    public class LameFakeMouse
    {
        public Vector2 Position;

        private Action _onClickAction;

        public LameFakeMouse(Vector2 startingPosition, Action OnClick) {
            _onClickAction = OnClick;
            Position = startingPosition;
        }

        public void Update(GameTime gameTime)
        {
            if (Controller.IsSelectPressed() && _onClickAction != null)
            {
                _onClickAction.Invoke();
            }

            // Up wins over down and left over right, but the two axes are checked separately, so
            // diagonal movement works.
            if (Controller.KeyDown(KeyAction.Command.UP)) Position.Y -= 1;
            else if (Controller.KeyDown(KeyAction.Command.DOWN)) Position.Y += 1;
            if (Controller.KeyDown(KeyAction.Command.LEFT)) Position.X -= 1;
            else if (Controller.KeyDown(KeyAction.Command.RIGHT)) Position.X += 1;
        }

        public void Draw(SpriteBatch sb)
        {
            // Three lines leave Position: 4 pixels down, 4 pixels right, and diagonally to (5, 5).
            LineBatch.DrawLine(sb, Color.Sienna, Position, Position + new Vector2(0, 4));
            LineBatch.DrawLine(sb, Color.Sienna, Position, Position + new Vector2(4, 0));
            LineBatch.DrawLine(sb, Color.Sienna, Position, Position + new Vector2(5, 5));
        }
    }
}

/*
 * Shows a floating arrow sign whose texture comes from a direction string. The sign bobs
 * vertically around its spawn position. It is drawn only when the "world8Beaten" global switch was
 * set at construction. An unrecognised direction keeps the up-arrow texture that the base
 * constructor loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class MinibossPathStone : Object2D
    {
        float floatCounter = 0;
        Vector2 initialPosition;

        bool beatenWorld8;

        public MinibossPathStone(string direction, Vector2 position) : base(Loader.LoadTexture("Objects/placa-seta-cima-portal-miniboss"))
        {
            initialPosition = Position = position;

            // Read once, so a switch set later has no effect on this instance.
            beatenWorld8 = Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten");

            switch (direction)
            {
                case "Up":
                    this.texture = Loader.LoadTexture("Objects/placa-seta-cima-portal-miniboss");
                    break;
                case "Down":
                    this.texture = Loader.LoadTexture("Objects/placa-seta-baixo-portal-miniboss");
                    break;
                case "Left":
                    this.texture = Loader.LoadTexture("Objects/placa-seta-esquerda-portal-miniboss");
                    break;
                case "Right":
                    this.texture = Loader.LoadTexture("Objects/placa-seta-direita-portal-miniboss");
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Adds 0.06 per update, so one bob cycle takes about 2π / 0.06 ≈ 105 updates.
            floatCounter += 0.06f;
            // X is reset each update, so any other horizontal movement is overwritten.
            Position.X = initialPosition.X;
            // Sine amplitude 2 gives a vertical swing of ±2 pixels around the spawn Y.
            Position.Y = initialPosition.Y + (float)Math.Sin(floatCounter) * 2f;

            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (beatenWorld8)
                base.Draw(spriteBatch);
        }
    }
}

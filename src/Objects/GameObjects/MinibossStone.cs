/*
 * Shows a bobbing portal plate that shows a lit or unlit texture for a stage index. Both textures
 * are loaded up front, so SetLit switches between them without reloading. The stage-1 unlit
 * texture passed to the base is replaced at once by SetLit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.GameObjects
{
    class MinibossStone : Object2D
    {
        float _floatCounter = 0;
        Vector2 _initialPosition;

        private Texture2D _litTexture;
        private Texture2D _unlitTexture;

        public MinibossStone(int index, bool lit, Vector2 position) : base(Loader.LoadTexture("Objects/Placa-fase1-portal-desligada"))
        {
            Position = position;
            _initialPosition = position;

            ignoresCollision = true;

            // Paths are built from the index: index 3 loads "Objects/Placa-fase3-portal-ligada"
            // and its "desligada" counterpart.
            this._litTexture = Loader.LoadTexture("Objects/Placa-fase" + index + "-portal-ligada");
            this._unlitTexture = Loader.LoadTexture("Objects/Placa-fase" + index + "-portal-desligada");
            this.SetLit(lit);
        }

        public void SetLit(bool value)
        {
            this.texture = value ? this._litTexture : this._unlitTexture;
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            _floatCounter += 0.06f;
            Position.X = _initialPosition.X;
            // Same motion as the path stones: 0.06 per update and ±2 pixels vertically.
            Position.Y = _initialPosition.Y + (float)Math.Sin(_floatCounter) * 2f;

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}

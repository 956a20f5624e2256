using Microsoft.Xna.Framework;

namespace MelneTia.HUD
{
    // Moedas do heroi juntadas
    class TokenBox : CountBox
    {
        public TokenBox() : base(new Vector2(855f, 162f), 106, Loader.LoadTexture("Hud/tokenbox", Loader.ContentGroup.LEVEL))
        {
        }

        public int ShowCounter { get => showCounter; set => showCounter = value; }
        public Vector2 Position { get => position; set => position = value; }

        protected override int Count => Save.StageSave.saveInfo.heroTokens;
    }
}

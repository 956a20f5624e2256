using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // As tres notas musicais do ato atual
    class NoteBox : SlidingBox
    {
        private Texture2D noteTex;
        private bool[] gotNote = new bool[3];

        public NoteBox() : base(new Vector2(855f, 121f), 106, Loader.LoadTexture("Hud/noteherobox", Loader.ContentGroup.LEVEL))
        {
            noteTex = Loader.LoadTexture("Objects/music_note", Loader.ContentGroup.LEVEL);
        }

        public override void Update()
        {
            for (int i = 0; i < 3; i++)
            {
                gotNote[i] = Save.StageSave.saveInfo.globalSwitches.GetSwitchValue("F" + Sandbox.Self.currentWorld + "A" + Sandbox.Self.currentStage + "MN" + i);
            }
            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            for (int i = 0; i < 3; i++)
            {
                spriteBatch.Draw(noteTex, position + new Vector2(14 + 26 * i, 5), Color.White * (gotNote[i] ? 1f : 0.25f));
            }
        }
    }
}

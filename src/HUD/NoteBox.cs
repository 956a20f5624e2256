using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    // As tres notas musicais do ato atual
    class NoteBox : HudPart
    {
        public int showCounter;
        public Vector2 position;
        public bool visible;
        private Texture2D bgTex;
        private Texture2D noteTex;
        private bool[] gotNote = new bool[3];
        private int tweenCounter;

        public NoteBox()
        {
            position = new Vector2(855f, 121f);
            visible = true;
            bgTex = Loader.LoadTexture("Hud/noteherobox", Loader.ContentGroup.LEVEL);
            noteTex = Loader.LoadTexture("Objects/music_note", Loader.ContentGroup.LEVEL);
        }

        public void Show()
        {
            showCounter = 300;
        }

        public override void Update()
        {
            for (int i = 0; i < 3; i++)
            {
                gotNote[i] = Save.StageSave.saveInfo.globalSwitches.GetSwitchValue("F" + Sandbox.Self.currentWorld + "A" + Sandbox.Self.currentStage + "MN" + i);
            }
            if (showCounter > 0)
            {
                showCounter--;
                tweenCounter = tweenCounter.StepTowards(30, 1);
                position.X = 855 - (int)Tween.BackEaseOut(tweenCounter, 0, 106, 30);
            }
            else
            {
                tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    position = position.StepTowards(new Vector2(855, 121), 4f);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;
            spriteBatch.Draw(bgTex, position, Color.White);
            for (int i = 0; i < 3; i++)
            {
                spriteBatch.Draw(noteTex, position + new Vector2(14 + 26 * i, 5), Color.White * (gotNote[i] ? 1f : 0.25f));
            }
        }
    }
}

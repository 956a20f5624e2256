using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.HUD
{
    // Total de notas musicais do jogo base
    class MusicBox : CountBox
    {
        private int musicNotes;

        public MusicBox() : base(new Vector2(914f, 162f), 358, Loader.LoadTexture("Hud/musicbox", Loader.ContentGroup.LEVEL))
        {
            musicNotes = SwitchesValuesHelper.CountBaseGameMusicNotes(Save.StageSave);
        }

        protected override int Count => musicNotes;

        public void IncrementMusicNotes()
        {
            musicNotes++;
        }
    }
}

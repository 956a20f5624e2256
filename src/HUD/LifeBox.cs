using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.HUD
{
    // Vidas restantes
    class LifeBox : CountBox
    {
        public LifeBox() : base(new Vector2(914f, 121f), 358, Loader.LoadTexture("Hud/lifebox", Loader.ContentGroup.LEVEL))
        {
            SoundManager.CreateSound("Fanfarra_vida", @"Content/Sound/All/Fanfarra_vida.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        protected override int Count => Save.StageSave.saveInfo.lives;

        public void PlaySound()
        {
            SoundManager.PlaySound("Fanfarra_vida", false, ChannelGroupManager.SceneFX);
        }
    }
}

/*
 * A hookshot target whose sprite sheet is cut into a 6 by 3 grid. It is enabled and shown only
 * once the global "world8Beaten" switch is set, and hidden otherwise.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class VillageWifiHookshotTarget : WifiHookshotTarget 
    {
        public VillageWifiHookshotTarget(Rectangle area) : base(area)
        {
            _animation = new Animation(Loader.LoadTexture("Enemies/bossWifi/glitchTarget", Loader.ContentGroup.LEVEL));
            int sWidth = _animation.spriteSheet.Width / 6;
            int sHeight = _animation.spriteSheet.Height / 3;
            // Row 0 holds the three appearing frames from column 3 and the single invisible frame
            // at column 0. Rows 1 and 2 hold the six visible frames and the three disappearing
            // frames.
            _animation.AddAnimationC("appearing", sWidth, sHeight, 3, 4, Animation.LoopType.InfiniteLoop, sWidth * 3, 0);
            _animation.AddAnimationC("visible", sWidth, sHeight, 6, 4, Animation.LoopType.InfiniteLoop, 0, sHeight);
            _animation.AddAnimationC("dissapering", sWidth, sHeight, 3, 4, Animation.LoopType.InfiniteLoop, 0, sHeight * 2);
            _animation.AddAnimationC("invisible", sWidth, sHeight, 1, 32, Animation.LoopType.InfiniteLoop, 0, 0);
            _animation.SetAnimation("invisible", false);
            if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten"))
            {
                _enabled = true;
                _animation.SetAnimation("visible", false);
            }
            else
            {
                visible = false;
                _animation.SetAnimation("invisible", false);
            }
        }
    }

}

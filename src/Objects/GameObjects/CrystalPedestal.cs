/*
 * Builds a second pedestal type the same way as CrystalBeacon: five single-frame animations cut
 * from one sheet, selected through SetAnimationFrame, with a bottom-center origin. It places a
 * PedestalCrystal 21 px left of and 50 px above its base, adds it to the scene, and passes itself
 * and beaconName to it.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    public class CrystalPedestal : AnimatedObject
    {
        PedestalCrystal _crystal;


        public CrystalPedestal(Vector2 position, string beaconName) :base(Loader.LoadTexture("Objects/pedestal2-crystal",Loader.ContentGroup.LEVEL))
        {
            // Offset from the placement point to the bottom-center base that the origin uses.
            Position = position + new Vector2(38, 41);
            int frameCount = 5;

            int width = animation.spriteSheet.Width/frameCount;
            int height = animation.spriteSheet.Height;

            for (int i = 0; i < frameCount; i++)
            {
                animation.AddAnimationC("frame" + i.ToString(), width, height, 1, 64, Animation.LoopType.FixedLastFrame,
                    width*i, 0, 0, 0, null);
            }

            animation.SetAnimation("frame0", false);


            animation.origin = new Vector2(width / 2, height);

            ignoresCollision = true;

            _crystal = new PedestalCrystal(Position + new Vector2(-21,-50),this,beaconName);

            Sandbox.Self.AddObject(_crystal);

        }



        public void SetAnimationFrame(int f)
        {
            animation.SetAnimation("frame" + f.ToString(), false);
        }

    }

   
}

/*
 * A laser barrier tied to a named switch. Once the switch's value is true, the barrier plays a
 * sound, shrinks away and then marks itself for removal.
 */
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Objects.Enemies;
using MelneTia.Engine;

namespace MelneTia.Objects.GameObjects
{
    class DoorBeam : Object2D
    {
        Switch targetSwitch;
        bool soundPlayed = false;

        public DoorBeam(Rectangle area, string targetSwitch) : base(Loader.LoadTexture("Objects/doorbeam",Loader.ContentGroup.LEVEL))
        {
            collisionBounds = area;
            this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
            collidesWithSolid = false;
            isSolid = true;
            spriteLayer = 1;
            SoundManager.CreateSound("Porta laser", @"Content/Sound/Level 8/Ato 2/Porta laser.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ignoreCollisionWith.Add(typeof(GroundDrone));
        }

        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (targetSwitch.value)
            {
                // soundPlayed limits the sound to a single play while the beam shrinks over
                // several updates.
                if (!soundPlayed)
                {
                    SoundManager.PlaySceneSoundFX("Porta laser", false);
                    soundPlayed = true;
                }
                // The beam loses 4 pixels of height from the bottom each update, so a 64-pixel
                // beam is gone after 16 updates. If the switch turns false midway, the beam stops
                // shrinking but does not grow back.
                collisionBounds.Height -= 4;
                if(collisionBounds.Height <= 0)
                {
                    kill = true;
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, collisionBounds, Color.White*alpha);
        }
    }
}

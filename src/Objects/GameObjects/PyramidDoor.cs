/*
 * Opens a gate by sliding it down by its own texture height, 0.5 units per update, while both of
 * two switches are on and the gate is fully on camera. It slides back up whenever either switch is
 * off. A separate switch reports when the gate is fully open, and a sound plays as each movement
 * starts from the closed or fully open position.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class PyramidDoor : Object2D
    {
        Switch s1;
        Switch s2;
        Switch finishSwitch;
        Vector2 initialPosition;
        int dropCounter = 0;

        public PyramidDoor(string switches, Vector2 position)
            : base(Loader.LoadTexture("Objects/pyramid_door", Loader.ContentGroup.LEVEL))
        {
            // Expects at least two comma-separated names; only the first two are used.
            string[] switchNames = switches.Split(',');
            s1 = SwitchManager.local.GetSwitch(switchNames[0]);
            s2 = SwitchManager.local.GetSwitch(switchNames[1]);
            
            isSolid = false;
            collidesWithSolid = false;
            Position = position;
            initialPosition = position;

            setOrigin(0, 0);

            finishSwitch = SwitchManager.local.GetSwitch("pyr_door_finally_open");

            SoundManager.CreateSound("Portao piramide abrindo", "Content/Sound/Level 4/Portao piramide abrindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            spriteLayer = 1;
        }

        public override void Update(GameTime gameTime)
        {
            if (s1.value && s2.value)
            {
                // A 128-high texture takes 256 updates to open, and opening pauses while the gate
                // is not fully inside the camera bounds.
                if (Position.Y < initialPosition.Y + texture.Height)
                {
                    if (Scenes.Sandbox.Self.camera.GetCameraBounds().Contains(collisionBounds))
                    {
                        if (Position.Y <= initialPosition.Y)
                        {
                            SoundManager.PlaySceneSoundFX("Portao piramide abrindo", false).setVolume(0.8f);
                        }

                        Position.Y += 0.5f;
                    }
                }
            }
            else
            {
                // Closing has no camera check, so it continues off screen.
                if (Position.Y > initialPosition.Y)
                {
                    if (Position.Y >= initialPosition.Y + texture.Height)
                    {
                        SoundManager.PlaySceneSoundFX("Portao piramide abrindo", false).setVolume(0.8f);
                    }

                    Position.Y -= 0.5f;
                }
            }

            // True only when fully open, so it turns off as soon as closing begins.
            finishSwitch.value = Position.Y >= initialPosition.Y + texture.Height;
            
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds stay at the closed position rather than following the sliding sprite.
            collisionBounds = new Rectangle(initialPosition.intX(), initialPosition.intY(), texture.Width, texture.Height);
        }
    }
}

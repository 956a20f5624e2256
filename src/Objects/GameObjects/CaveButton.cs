/*
 * A pressure button that sinks under a DynamicObject and drives a named Switch. OnCollide sets
 * collideTimer to 10 on each qualifying contact, and Update decrements it every frame, so the
 * button counts as held for up to ten frames after the last contact. While it is held, dropTimer
 * climbs to 60, easing the button 12 pixels down, and then the switch turns on. After release,
 * buttons that go up ease back and turn the switch off when dropTimer reaches 0. "nave" buttons
 * skip that branch, so their switch stays on.
 */
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class CaveButton : Object2D
    {
        Switch trigger;
        int dropTimer = 0;
        int collideTimer = 0;

        int timerDuration = 0;
        string textureName;

        Vector2 initialPosition;

        /// <summary>
        /// False only for the "nave" texture, which leaves the switch latched on after the first
        /// full press.
        /// </summary>
        bool goesUp = true;

        public CaveButton(string targetSwitch, int timerDuration, Vector2 initialPosition, string texture = "cave")
            : base(Loader.LoadTexture("Objects/" + texture + "_button", Loader.ContentGroup.LEVEL))
        {
            trigger = SwitchManager.local.GetSwitch(targetSwitch);
            this.timerDuration = timerDuration;
            if (texture == "nave")
            {
                goesUp = false;
                this.spriteLayer = 1;
            }
            isSemiSolid = true;
            collidesWithSolid = false;

            SoundManager.CreateSound("Botao de pedra", "Content/Sound/Level 3/Botao de pedra.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            Position = this.initialPosition = initialPosition;
            setOrigin(0, 0);

            textureName = texture;
            if (texture.StartsWith("pyramid"))
            {
                this.spriteLayer = 1;
                // Pyramid buttons sit 4 pixels higher. Draw puts their base back at the unshifted
                // spot by adding 4 to initialPosition.
                this.initialPosition.Y -= 4;
                this.Position.Y -= 4;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // collideTimer keeps counting below zero. Only whether it is positive matters here.
            if (collideTimer > 0)
            {
                if (dropTimer < 60)
                {
                    // The press sound plays once, on the first frame of the descent.
                    if (dropTimer == 0)
                    {
                        SoundManager.PlaySceneSoundFX("Botao de pedra", false);
                    }
                    dropTimer++;
                    // The ease runs from 0 to 12 over 60 frames. It starts slowly and reaches the
                    // full 12-pixel depth at dropTimer 60.
                    Position.Y = initialPosition.Y + (float)Tween.ExpoEaseIn(dropTimer, 0, 12, 60);
                }
                else
                {
                    // Parking dropTimer at timerDuration sets how long the button waits after
                    // release. For example, with 180, the countdown spends 120 frames above 60
                    // with no movement. The sound then plays at 60, the button rises over the last
                    // 60 frames, and the switch clears at 0.
                    dropTimer = timerDuration;
                    trigger.value = true;
                }
            }
            else if (goesUp)
            {
                if (dropTimer > 0)
                {
                    if (dropTimer == 60)
                    {
                        SoundManager.PlaySceneSoundFX("Botao de pedra", false);
                    }
                    dropTimer--;
                    // Only values in the tween's 0 to 60 range move the button, so the hold phase
                    // above 60 leaves it fully down.
                    if (dropTimer <= 60 && dropTimer >= 0)
                    {
                        Position.Y = initialPosition.Y + (float)Tween.ExpoEaseIn(dropTimer, 0, 12, 60);
                    }
                }
                else
                {
                    trigger.value = false;
                }
            }

            collideTimer--;
        }

        /// <summary>
        /// This sets the switch without animating. On a button that goes up and is at rest, the
        /// next Update with no contact turns the switch back off.
        /// </summary>
        public void PressButton()
        {
            trigger.value = true;
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            // Only an object whose downward point cast against this button succeeds presses it.
            if (otherObject is DynamicObject && (otherObject as DynamicObject).PointCast(Facing.DOWN, this))
                collideTimer = 10;
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds are one pixel in from the left and 30 pixels wide, and they follow the
            // sinking Position.
            collisionBounds = new Rectangle(Position.intX() + 1, Position.intY(), 30, 32);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (textureName.StartsWith("pyramid"))
            {
                // The left 32x32 frame is the moving cap. The right frame is the base, drawn at
                // the fixed initial position.
                spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
                spriteBatch.Draw(texture, initialPosition + new Vector2(0, 4), new Rectangle(32, 0, 32, 32), Color.White);
            }
            else
            if (textureName.StartsWith("nave"))
            {
                spriteBatch.Draw(texture, Position, Color.White); 
            }
            else
            {
                spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
                spriteBatch.Draw(texture, initialPosition + new Vector2(0, 16), new Rectangle(32, 0, 32, 32), Color.White);
            }
        }
    }
}

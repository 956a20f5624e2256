/*
 * A level-exit door that opens once the switches DOOR_1 to DOOR_4 are all on. On the first frame
 * that holds, Update starts the opening animation and the door sound. It sets door_open when that
 * animation finishes. From then on, all four switches are forced on every frame, so any later
 * attempt to clear them is overridden. The same "door_open" name is passed to the base door.
 */
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class CaveDoor : FinishStageDoor
    {
        Switch doorOpenSwitch;
        Switch s1, s2, s3, s4;
        /// <summary>
        /// Latches the opening so the animation and sound start only once, even while the switches
        /// stay on.
        /// </summary>
        bool opened = false;

        Animation anim;

        public CaveDoor(Rectangle area)
            : base(area, 3, 2, "door_open")
        {
            s1 = SwitchManager.local.GetSwitch("DOOR_1");
            s2 = SwitchManager.local.GetSwitch("DOOR_2");
            s3 = SwitchManager.local.GetSwitch("DOOR_3");
            s4 = SwitchManager.local.GetSwitch("DOOR_4");

            doorOpenSwitch = SwitchManager.local.GetSwitch("door_open");

            anim = new Animation(Loader.LoadTexture("Objects/cavedoor", Loader.ContentGroup.LEVEL));
            anim.AddAnimationC("closed", 96, 128, 1, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            anim.AddAnimationC("opening", 96, 128, 13, 6, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
            anim.SetAnimation("closed", false);

            SoundManager.CreateSound("Porta caverna", "Content/Sound/Level 3/Porta caverna.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            spriteLayer = 1;
        }

        public override void Update(GameTime gameTime)
        {
            anim.Update();

            if (s1.value && s2.value && s3.value && s4.value && !opened)
            {
                opened = true;
                anim.SetAnimation("opening", false);
                SoundManager.PlaySceneSoundFX("Porta caverna", false);
            }

            // The opening animation holds its last frame, so door_open is set again every frame
            // once it finishes.
            if (anim.Is("opening") && anim.currentAnimation.isFinished)
            {
                doorOpenSwitch.value = true;
            }

            if (doorOpenSwitch.value)
                s4.value = s3.value = s2.value = s1.value = true;

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            anim.Draw(spriteBatch, Position);
        }
    }
}

/*
 * Spawns a sequence of Bone objects once a local switch turns on, one every 230 updates, taking
 * each bone's type in order from a fixed string. Each bone's target lies 32 pixels higher than the
 * previous one, so the bones stack into a column. After the last character it sets the switch back
 * to false and kills itself. The constructor registers the three sounds the bones play.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects {
    class BoneStream : Object2D {
        /// <summary>
        /// Each character is one Bone type; the string holds 35 characters including the trailing
        /// 'S'.
        /// </summary>
        static string boneStream = "0704353700580036335074333637005337" + 'S';
        Vector2 initialPosition;
        int currentBone;

        bool activated;
        Switch activationSwitch;
        int counter;

        public BoneStream(Vector2 position, string activationSwitch) {
            initialPosition = position;
            Position = position;
            this.activationSwitch = SwitchManager.local.GetSwitch(activationSwitch);
            SoundManager.CreateSound("Pedra Caindo", "Content/Sound/DLC_MORTOS/Pedra Caindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedra Movimento", "Content/Sound/DLC_MORTOS/Pedra Movimento.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Pedrona Caindo", "Content/Sound/DLC_MORTOS/Pedrona Caindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime) {
            // Activation latches, so spawning continues even if the switch later goes off.
            if (!activated && activationSwitch.value) activated = true;
            if (activated) {
                counter++;
                // The first bone appears on the 230th update after activation, and each later bone
                // 230 updates after the previous one.
                if (counter == 230) {
                    SpawnBone();
                    counter = 0;
                }
            }
            base.Update(gameTime);
        }

        void SpawnBone() {
            // Altera a altura baseado no índice do osso
            Vector2 pos = initialPosition;
            // The target rises 32 pixels per bone: bone 0 lands at the initial Y and bone 3 lands
            // 96 pixels above it.
            pos.Y -= 32 * currentBone;
            Bone bone = new Bone(boneStream[currentBone], pos);
            // Altera o X do osso depois de constuido
            bone.Position = new Vector2(Position.X, -32);
            Sandbox.Self.AddObject(bone);
            currentBone++;
            // Se já perecorreu todo o stream, kills it
            if (currentBone >= boneStream.Length) {
                // Reached after 35 bones, about 8050 updates after activation.
                activationSwitch.value = false;
                kill = true;
            }
        }
    }
}

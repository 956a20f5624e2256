/*
 * A falling bone block that drops under quarter gravity toward a target position, then lands,
 * plays sounds and shakes the camera. Its type character decides which helper parts it owns:
 * semi-solid platforms or spike hitboxes, which the constructor creates and adds to the scene.
 * Each Update snaps those parts to the bone's position. OnDestroy marks them killed along with the
 * bone.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
    class Bone : DynamicObject {
        Vector2 targetPosition;
        bool hasLeftPlat, hasRightPlat, hasTopPlat;
        bool hasLeftSpike, hasRightSpike;
        int offsetY;
        /// <summary>
        /// One character from the spawn sequence; it selects the helper parts, the landing sound
        /// and the draw offset.
        /// </summary>
        char boneType;

        bool playedCaindo;
        /// <summary>
        /// Helper objects owned by this bone; they are repositioned every update and killed in
        /// OnDestroy.
        /// </summary>
        List<Object2D> dummyObjects = new List<Object2D>();

        public Bone(char boneType, Vector2 targetPosition) : 
            base(Loader.LoadTexture("Levels/9/Bone_" + boneType, Loader.ContentGroup.LEVEL)) {
            this.targetPosition = targetPosition;
            this.boneType = boneType;
            // Escolha do tipo de osso
            switch (boneType) {
                // Digits 1 to 3 give spikes, 4 to 7 give platforms, and 8 and 9 give one of each.
                // Any other character, such as '0', matches no case and gets no parts.
                case '1':
                    hasLeftSpike = true;
                    break;
                case '2':
                    hasRightSpike = true;
                    break;
                case '3':
                    hasRightSpike = true;
                    hasLeftSpike = true;
                    break;
                case '4':
                    hasLeftPlat = true;
                    break;
                case '5':
                    hasRightPlat = true;
                    break;
                case '6':
                    hasLeftPlat = true;
                    hasRightPlat = true;
                    break;
                case '7':
                    hasTopPlat = true;
                    break;
                case '8':
                    hasLeftPlat = true;
                    hasRightSpike = true;
                    break;
                case '9':
                    hasRightPlat = true;
                    hasLeftSpike = true;
                    break;
                case 'S':
                    // Offset Y para o osso centralizado
                    offsetY = -40;
                    break;
            }
            // Se tem plataforma, constrói 
            if (hasLeftPlat) {
                // Each rectangle is an offset from the bone's position; BoneAuxPart also raises it
                // a further 16 pixels.
                Object2D leftPlat = new BoneAuxPart(false, new Rectangle(-64, 15, 48, 16));
                dummyObjects.Add(leftPlat);
                Sandbox.Self.AddObject(leftPlat);
            }
            if (hasRightPlat) {
                Object2D rightPlat = new BoneAuxPart(false, new Rectangle(16, 13, 48, 16));
                dummyObjects.Add(rightPlat);
                Sandbox.Self.AddObject(rightPlat);
            }
            if (hasTopPlat) {
                Object2D topPlat = new BoneAuxPart(false, new Rectangle(-20, 0, 40, 16));
                dummyObjects.Add(topPlat);
                Sandbox.Self.AddObject(topPlat);
            }
            // Se tem espinho, constrói 
            if (hasLeftSpike) {
                Object2D leftSpike = new BoneAuxPart(true, new Rectangle(-14, 0, 10, 28));
                dummyObjects.Add(leftSpike);
                Sandbox.Self.AddObject(leftSpike);
            }
            if (hasRightSpike) {
                Object2D rightSpike = new BoneAuxPart(true, new Rectangle(6, 0, 10, 30));
                dummyObjects.Add(rightSpike);
                Sandbox.Self.AddObject(rightSpike);
            }
            // Configurações
            ApplyGravity = true;
            // The bone itself is not solid; its platform parts are semi-solid instead.
            isSolid = false;
            collidesWithSolid = false;
            gravityMultiplier = 0.25f;
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            // Toca som se tiver caindo
            if (MathHelper.Distance(Position.Y, targetPosition.Y) < 200 && !playedCaindo) {
                SoundManager.PlaySceneSoundFX("Pedra Movimento");
                playedCaindo = true;
            }

            // Overshooting the target is clamped by snapping to it. ApplyGravity doubles as the
            // not-yet-landed flag, so the landing sound, the velocity reset and the shake happen
            // only once.
            if (Position.Y >= targetPosition.Y) {
                Position = targetPosition;
                // Caso aplique gravidade, desliga
                if (ApplyGravity) {
                    // Toca som de osso caindo no chão
                    if (boneType == 'S')
                        SoundManager.PlaySceneSoundFX("Pedra Caindo");
                    else
                        SoundManager.PlaySceneSoundFX("Pedrona Caindo");
                    ApplyGravity = false;
                    Velocity = Vector2.Zero;
                    Sandbox.Self.cameraManager.ShakeCamera(10, 2);
                }
            }
            // Runs after base.Update, so the parts follow the bone's final position for this
            // update.
            foreach (Object2D obj in dummyObjects) {
                obj.Position = Position;
            }
        }

        public override void OnCollide(Object2D otherObject) {
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds() {
            // A fixed 32 by 32 box centred on Position, independent of the texture size.
            collisionBounds = new Rectangle(Position.intX() - 16, Position.intY() - 16, 32, 32);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            // Only type 'S' sets a negative offset, and it draws at (-2, -68) rather than using
            // offsetY; other types draw at Position with offsetY still 0.
            if (offsetY < 0)
                spriteBatch.DrawCentered(texture, Position + new Vector2(-2, -68));
            else
                spriteBatch.DrawCentered(texture, Position + new Vector2(0, offsetY));
        }

        public override void OnDestroy() {
            foreach (Object2D obj in dummyObjects) {
                obj.kill = true;
            }
            base.OnDestroy();
        }
    }
}

/*
 * A body segment sprite that turns a little toward its linked object every frame and flashes a
 * fading tint after damage. Update counts the tint down, then blends the current rotation 17% of
 * the way toward the direction of linkedObject. Draw uses the tint shader while the timer runs and
 * the normal base draw otherwise.
 */
using MelneTia.Engine.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Enemies {

    class WurmPart : Object2D {

        Object2D linkedObject;
        /// <summary>
        /// Public countdown lowered by one per Update; Draw scales the tint by tintTimer / 10, so
        /// 10 gives the full colour and 5 gives half.
        /// </summary>
        public int tintTimer;
        protected Color damageTint = Color.GhostWhite;
        bool first;
        Wurm wurm;

        public WurmPart(Object2D linkedObject, Vector2 position, bool first = false, Wurm wurm = null) : base(Loader.LoadTexture("Enemies/wurm_part", Loader.ContentGroup.LEVEL) ) {

            setOrigin(0.5f, 0.5f);
            this.Position = position;
            this.Rotation = -180;
            this.linkedObject = linkedObject;
            this.first = first;
            this.wurm = wurm;
        }

        public override void Update(GameTime gameTime) {
            //Colours
            if (tintTimer > 0)
                tintTimer--;

            //Rotation update   
            Vector2 inBetween = (linkedObject.Position - Position);
            inBetween.Normalize();
            float angle = (float)Math.Atan2(inBetween.Y, inBetween.X);
            // Rotation is kept in degrees with a quarter-turn sprite offset, so it is converted to
            // a plain radian heading; the starting -180 becomes -π - π/2 + π = -π/2.
            float currentAngle = MathHelper.ToRadians(Rotation) - MathHelper.PiOver2 + MathHelper.Pi;

            Quaternion currentRotation = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationZ(currentAngle));
            Quaternion targetRotation = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationZ(angle));
            // Each frame covers 17% of the remaining turn; slerping quaternions lets a turn across
            // the ±π wrap take the short way instead of spinning round.
            targetRotation = Quaternion.Slerp(currentRotation, targetRotation, 0.17f);

            Matrix newRotationMatrix = Matrix.CreateFromQuaternion(targetRotation);
            Vector2 v = new Vector2(1, 0);
            // The unit X vector is rotated by the blended quaternion, and its Atan2 reads the
            // blended heading back in -π..π.
            Vector2 result = Vector2.Transform(v, newRotationMatrix);

            float angle1 = (float)Math.Atan2(result.Y, result.X);

            // Reverses the offset from the currentAngle line so Rotation returns to the sprite's
            // degree convention.
            Rotation = MathHelper.ToDegrees(angle1 + MathHelper.PiOver2 - MathHelper.Pi);

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            if (tintTimer > 0) {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * (tintTimer / 10f)).ToVector4());
                // The tinted copy is drawn with the segment's position, rotation and origin at
                // scale One on layer 0.5.
                Texture2D newTexture = HeroGame.Self.ExtraBatch.ApplyShader(texture, new Rectangle(0, 0, texture.Width, texture.Height), new Rectangle(0, 0, texture.Width, texture.Height), this.color, ShaderManager.tintEffect);
                spriteBatch.Draw(newTexture, Position, null, Color.White, MathHelper.ToRadians(Rotation), Origin, Vector2.One, SpriteEffects.None, 0.5f);
            } else {
                base.Draw(spriteBatch);
            }
        }
    }
}

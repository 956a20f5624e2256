/*
 * A large meteor sprite that drifts while visible, plays one speed-dependent sound as it nears
 * view and hurts the SuperHero on pixel-accurate contact. A mask of opaque pixels for each texture
 * is built lazily in Update and shared by all instances through a static dictionary.
 * PixelCollision reads that mask for each corner of the hero's bounds. Initialize must run before
 * Update because it finds the SuperHero that both the sound logic and the hit test use. The sound
 * logic may also create the camera dummy that sets the scroll pace.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
    class BigMeteor : Object2D {
        float speedX;
        float speedY;

        Rectangle area;

        bool played;

        SuperHero shero;

        /// <summary>
        /// Keyed by texture, so meteors sharing a sprite build the mask only once; entries are
        /// never removed here.
        /// </summary>
        static Dictionary<Texture2D, bool[,]> collisionData = new Dictionary<Texture2D, bool[,]>();

        public BigMeteor(int textureType, Vector2 position, Rectangle area, float speedX, float speedY)
            : base(Loader.LoadTexture("Objects/meteoro" + textureType + (textureType == 1 ? RNG.NextInt(0, 3).ToString() : ""), Loader.ContentGroup.LEVEL)) {
            this.area = area;
            // Starts at the centre of the given area rectangle.
            Position = area.Center.ToVector2();
            this.speedX = speedX;
            this.speedY = speedY;
            spriteLayer = 2;
            lowPriority = true;
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        public override void Initialize() {
            base.Initialize();
            shero = Sandbox.Self.GetObjects<SuperHero>()[0];
        }

        /// <summary>
        /// Builds a width-by-height mask in which true marks any pixel that is not
        /// Color.Transparent, reading the flat color array row by row.
        /// </summary>
        void InitData() {
            bool[,] data = new bool[texture.Width, texture.Height];
            Color[] vals = new Color[texture.Width * texture.Height];
            texture.GetData(vals);
            for (int PY = 0; PY < texture.Height; PY++) {
                for (int PX = 0; PX < texture.Width; PX++) {
                    data[PX, PY] = !(vals[texture.Width * PY + PX] == Color.Transparent);
                }
            }
            collisionData[texture] = data;
        }

        public override void CalculateCollisionBounds() {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(),
                                            texture.Width, texture.Height).CenterOnTopLeft();
        }

        public override void Update(GameTime gameTime) {
            // The mask is created lazily here and must exist before VerifyColideSuperHero reads
            // collisionData.
            if (!collisionData.ContainsKey(texture)) InitData();
            // Movement happens only while on screen, so a meteor off screen stays where it is.
            if (onScreen) {
                Position.X += speedX;
                Position.Y += speedY;
            }
            if (!played) {
                // The sound fires once, when the meteor first sits within 80 pixels of the
                // camera's right edge or further left.
                if (Position.X < Sandbox.Self.camera.GetCameraBounds().Right - 80) {
                    // When no camera dummy exists, one is created, added to the scene and placed
                    // at the hero's X; its constructor links the camera to it.
                    if (shero.dummy == null) {
                        shero.dummy = new CameraDummy();
                        Sandbox.Self.AddObject(shero.dummy);
                        shero.dummy.Position.X = shero.Position.X;
                    }
                    float speed = shero.dummy.speed;
                    // Muda o range do som baseado na velocidade da camera
                    int minPos = 1;
                    int maxPos = 17;
                    // The dummy's speed picks the sound pool. The default speed of 3 uses sounds 1
                    // to 17, speeds from 5.8 to 7.8 use 18 to 23, and speeds above 8 use 24 to 28.
                    // A speed of 7.9 falls back to 1 to 17.
                    if (speed.Between(5.8f, 7.8f)) {
                        minPos = 18;
                        maxPos = 23;
                    }
                    else if (speed > 8) {
                        minPos = 24;
                        maxPos = 28;
                    }
                    int rand = RNG.NextInt(minPos, maxPos + 1);
                    SoundManager.PlaySceneSoundFX("Meteoro " + rand).setVolume(0.6f);
                    played = true;
                }
            }
            VerifyColideSuperHero(shero);
            base.Update(gameTime);
        }

        /// <summary>
        /// Converts a world point to texture coordinates relative to the top-left of the bounds,
        /// rejects points outside the texture, then reads the mask. With bounds at (100, 50), the
        /// point (130, 70) reads mask[30, 20].
        /// </summary>
        bool PixelCollision(Point p) {
            p.X -= collisionBounds.Left;
            p.Y -= collisionBounds.Top;
            return 
                ExtensionMethods.Between(p.X, 0f, texture.Width - 1f) && 
                ExtensionMethods.Between(p.Y, 0f, texture.Height - 1f) && 
                collisionData[texture][p.X, p.Y];
        }

        public void VerifyColideSuperHero(SuperHero otherObject) {
            // Bounds are recomputed because Position has just moved earlier in this Update.
            CalculateCollisionBounds();
            if (onScreen) {
                // Only the four corners of the hero's bounds are tested. The first corner on an
                // opaque pixel hurts the hero, shakes the camera and ends the loop.
                foreach (Point p in otherObject.collisionBounds.GetCorners()) {
                    if (PixelCollision(p)) {
                        otherObject.Hurt(2);
                        Sandbox.Self.cameraManager.ShakeCamera(7, 2f);
                        base.OnCollide(otherObject);
                        return;
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
            if (HeroGame.DrawDebug) spriteBatch.DrawRectangle(collisionBounds, Color.Red);
        }
    }
}

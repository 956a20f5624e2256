/*
 * A level object whose behavior comes from a Spriter animation: the constructor reads the .scml
 * file, registers its image and sound files with a provider factory, and hooks animation start and
 * finish callbacks that record a state. Each Update advances the animation, recomputes where it is
 * drawn, and hurts the hero when the animation's "hurt_box" rectangle overlaps the hero's
 * collision bounds. Finish callbacks chain animations: "fechando" moves on to "fechado", while
 * "abrindo" and "bomba" return to "aberto". GetGeneralState folds the five states into open,
 * closed or bomb for callers such as IsClosed.
 */
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;
using System;
using System.IO;

namespace MelneTia.Objects
{
    class CoffinSpot : Object2D
    {
        private ShadedMonoGameAnimator animation;
        /// <summary>
        /// Written by the animation start callbacks; read through GetGeneralState.
        /// </summary>
        public CoffinState coffinState;
        public bool IsClosed { get { return this.GetGeneralState() == CoffinState.CLOSE; } }

        public Vector2 animationPos;

        public int id;
        public CoffinSpot(Vector2 position, string id) : base(Loader.LoadTexture("Enemies/DLC_MORTOS/CoffinZe/caixao", Loader.ContentGroup.LEVEL))
        {
            this.drawOffset = new Vector2(16, 17);
            this.spriteLayer = 1;

            this.id = int.Parse(id);

            this.Position = position;
            // Sum of the position, the (16, 17) draw offset and 64 pixels down; a position of
            // (100, 200) gives (116, 281).
            this.animationPos = position + this.drawOffset + new Vector2(0, 64);

            var reader = new StreamReader("Content/Enemies/DLC_MORTOS/CoffinZe/coffin.scml");
            var data = SpriterReader.Default.Read(reader.ReadToEnd());
            var providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());
            this.RegisterTextures(data, "Enemies/DLC_MORTOS/CoffinZe", providerFactory);

            // Only the first entity in the file is animated.
            this.animation = new ShadedMonoGameAnimator(data.Entities[0], providerFactory);
            this.animation.Position = animationPos;

            this.animation.AddStartCallback("fechando", OnStartClosing);
            this.animation.AddStartCallback("abrindo", OnStartOpening);
            this.animation.AddStartCallback("aberto", OnStartOpen);
            this.animation.AddStartCallback("fechado", OnStartClose);
            this.animation.AddStartCallback("bomba", OnStartBomba);
            this.animation.AddFinishCallback("fechando", OnFinishClosing);
            this.animation.AddFinishCallback("abrindo", OnFinishOpening);
            this.animation.AddFinishCallback("bomba", OnFinishBomba);
            this.ignoresCollision = true;

            // The callbacks are registered before this first Play so the "aberto" start callback
            // can set the state to OPEN.
            this.ChangeState("aberto");
        }

        public void ChangeState(string name)
        {
            this.animation.Play(name);
        }

        public override void Update(GameTime gameTime)
        {
            // The animator takes elapsed time in milliseconds.
            this.animation.Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            // Recomputed every frame so the animation follows any change to Position; Draw copies
            // it to the animator.
            this.animationPos = this.Position + this.drawOffset + new Vector2(0, 64);

            VerifyHurtHero();

            base.Update(gameTime);
        }

        private void VerifyHurtHero()
        {
            var hurtBox = this.animation.GetRectangle("hurt_box");

            // Checked on every Update, so Hurt is called on each frame the rectangles overlap.
            if (hurtBox.Intersects(Scenes.Sandbox.Self.hero.collisionBounds))
            {
                float launchHeroY = 1.7f;
                var hit = Scenes.Sandbox.Self.hero.Hurt(4, hurtBox, true, false, launchHeroY);
            }
        }

        private void OnStartClosing()
        {
            this.coffinState = CoffinState.CLOSING;
        }

        private void OnStartOpening()
        {
            this.coffinState = CoffinState.OPENING;
        }

        private void OnStartOpen()
        {
            this.coffinState = CoffinState.OPEN;
        }

        private void OnStartClose()
        {
            this.coffinState = CoffinState.CLOSE;
        }

        private void OnFinishOpening()
        {
            this.ChangeState("aberto");
        }

        private void OnFinishClosing()
        {
            this.ChangeState("fechado");
        }

        private void OnStartBomba()
        {
            this.coffinState = CoffinState.BOMB;
        }

        private void OnFinishBomba()
        {
            this.ChangeState("aberto");
        }

        /// <summary>
        /// CLOSING counts as closed and OPENING as open, so IsClosed becomes true as soon as
        /// "fechando" starts, and a coffin in "abrindo" already reports OPEN.
        /// </summary>
        public CoffinState GetGeneralState()
        {
            if (this.coffinState == CoffinState.BOMB) return CoffinState.BOMB;
            if (this.coffinState == CoffinState.CLOSE || this.coffinState == CoffinState.CLOSING) return CoffinState.CLOSE;

            return CoffinState.OPEN;
        }

        /// <summary>
        /// Sound files are created in the SoundManager as non-looping 2D sounds named after the
        /// file and bound to that name; every other file is loaded as a texture, and a null load is
        /// skipped, so no sprite is set for it.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        String soundPath = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
                        FMOD.Sound snd = SoundManager.CreateSound(file.Name, soundPath, MODE.LOOP_OFF | MODE._2D);
                        // Set the player to play the file with the same name
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                    }
                    else
                    {
                        string path = FormatPath(folder, file, spriterName);
                        Texture2D texture = null;

                        texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);

                        if (texture != null)
                        {
                            TextureSprite sprite = new TextureSprite(texture);
                            providerFactory.SetSprite(spriter, folder, file, sprite);
                        }
                    }
                }
            }
        }

        private String FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string pathWithoutExt = Path.GetFileNameWithoutExtension(file.Name);
            // With folder "body", file "arm.png" and spriterName "Enemies/DLC_MORTOS/CoffinZe"
            // this gives "Enemies/DLC_MORTOS/CoffinZe/body/arm"; an empty folder name drops the
            // middle segment, and any directory part in the file name is stripped.
            return String.IsNullOrEmpty(folder.Name) ? String.Format("{0}/{1}", spriterName, pathWithoutExt) : String.Format("{0}/{1}/{2}", spriterName, folder.Name, pathWithoutExt);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The base texture is drawn first, then the animation on top of it.
            this.animation.Position = animationPos;
            base.Draw(spriteBatch);
            this.animation.Draw(spriteBatch);
        }

        public enum CoffinState
        {
            OPENING,
            OPEN,
            CLOSING,
            CLOSE,
            BOMB
        }
    }
}

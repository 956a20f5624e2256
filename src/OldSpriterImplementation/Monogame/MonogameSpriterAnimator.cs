using System.Collections.Generic;
using System.IO;
using MelneTia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;

namespace OldSpriterImplementation.Monogame
{
    public class MonogameSpriterAnimator : MonoGameAnimator
    {
        // texturas por pasta e arquivo do .scml; podem ser trocadas em jogo
        public readonly Dictionary<int, Dictionary<int, Texture2D>> objects = new Dictionary<int, Dictionary<int, Texture2D>>();
        public float Alpha = 1;
        public bool playSounds = true;

        private readonly Dictionary<Texture2D, TextureSprite> sprites = new Dictionary<Texture2D, TextureSprite>();

        public MonogameSpriterAnimator(string scmlPath, string contentFolder, int entity = 0)
            : base(SpriterReader.Default.Read(File.ReadAllText(scmlPath)).Entities[entity], new DefaultProviderFactory<ISprite, string>(new Config()))
        {
            foreach (SpriterFolder folder in Entity.Spriter.Folders)
            {
                objects[folder.Id] = new Dictionary<int, Texture2D>();
                foreach (SpriterFile file in folder.Files)
                {
                    string path = string.IsNullOrEmpty(folder.Name)
                        ? contentFolder + "/" + Path.GetFileNameWithoutExtension(file.Name)
                        : contentFolder + "/" + folder.Name + "/" + Path.GetFileNameWithoutExtension(file.Name);

                    if (file.Type == SpriterFileType.Sound)
                    {
                        SoundManager.CreateSound(file.Name, "Content/" + path + ".wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        ProviderFactory.SetSound(Entity.Spriter, folder, file, file.Name);
                    }
                    else
                    {
                        objects[folder.Id][file.Id] = Loader.LoadTexture(path, Loader.ContentGroup.LEVEL);
                    }
                }
            }
        }

        public ref Vector2 CharLocation
        {
            get { return ref Position; }
        }

        public float ScaleX
        {
            get { return Scale.X; }
            set { Scale.X = value; }
        }

        public void Step(float elapsed, SpriteBatch spriteBatch)
        {
            Update(elapsed);
            Draw(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            Color = Color.White * Alpha;
            base.Draw(spriteBatch);
        }

        protected override ISprite GetSprite(int folder, int file)
        {
            if (!objects.TryGetValue(folder, out Dictionary<int, Texture2D> files) || !files.TryGetValue(file, out Texture2D texture))
                return null;
            if (!sprites.TryGetValue(texture, out TextureSprite sprite))
                sprites[texture] = sprite = new TextureSprite(texture);
            return sprite;
        }

        protected override void PlaySound(string sound)
        {
            if (playSounds)
                SoundManager.PlaySound(sound, false, ChannelGroupManager.SceneFX);
        }
    }
}

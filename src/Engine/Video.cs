using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine
{
    // Toca um clipe a partir das imagens de <pasta>/<nome>/: cada "N.png" aparece a partir do quadro N
    // (30 quadros por segundo) e o clipe acaba no quadro da ultima imagem.
    public class Video
    {
        public enum State
        {
            Stopped,
            Playing,
            Paused
        }

        public const float FrameRate = 30f;

        public State state = State.Stopped;
        public bool IsLooping;
        public Action VideoEnded;
        public Action VideoLooped;
        public Object2D videoObject;

        private string[] images;
        private int[] imageStarts;
        private int currentImage;
        private double time;

        public static Video Create(string folder, string name)
        {
            Video video = new Video();
            video.images = Directory.GetFiles(Path.Combine(folder, name), "*.png")
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).ToArray();
            video.imageStarts = video.images.Select(f => int.Parse(Path.GetFileNameWithoutExtension(f))).ToArray();
            video.videoObject = new Object2D(video.LoadImage(0));
            video.videoObject.setOrigin(0, 0);
            return video;
        }

        private int Length
        {
            get { return imageStarts[imageStarts.Length - 1] + 1; }
        }

        private Texture2D LoadImage(int index)
        {
            return Texture2D.FromFile(HeroGame.Self.GraphicsDevice, images[index]);
        }

        private void ShowFrame(int frame)
        {
            int index = Math.Max(0, Array.FindLastIndex(imageStarts, s => s <= frame));
            if (index == currentImage)
                return;
            currentImage = index;
            videoObject.texture.Dispose();
            videoObject.texture = LoadImage(index);
        }

        public void Play()
        {
            if (state == State.Stopped)
            {
                time = 0;
                ShowFrame(0);
            }
            state = State.Playing;
        }

        public void Pause()
        {
            if (state == State.Playing)
                state = State.Paused;
        }

        public void Update(GameTime gameTime)
        {
            if (state != State.Playing)
                return;

            time += gameTime.ElapsedGameTime.TotalSeconds;
            int frame = (int)(time * FrameRate);
            if (frame >= Length)
            {
                if (!IsLooping)
                {
                    state = State.Stopped;
                    ShowFrame(Length - 1);
                    VideoEnded?.Invoke();
                    return;
                }
                time %= Length / FrameRate;
                frame = (int)(time * FrameRate);
                VideoLooped?.Invoke();
            }
            ShowFrame(frame);
        }

        public void Draw(SpriteBatch spriteBatch, float alpha = 1f)
        {
            videoObject.alpha = alpha;
            videoObject.Draw(spriteBatch);
        }

        public void Dispose()
        {
            videoObject.texture.Dispose();
        }
    }
}

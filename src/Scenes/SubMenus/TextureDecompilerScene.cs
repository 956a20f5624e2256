/*
 * Converts a set of content textures into PNG files and then exits the game. Each dictionary key
 * is a content name passed to the loader, and its value is the output file path. Every entry is
 * loaded, saved as PNG at its own width and height and disposed, with progress written out. A
 * failure on one entry prints its message, and the loop goes on with the next entry.
 */
using MelneTia.Core.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelneTia.Scenes.SubMenus
{
    class TextureDecompilerScene : SceneBase
    {
        Dictionary<string, string> _textureList;

        public TextureDecompilerScene(Dictionary<string, string> textureList)
        {
            this._textureList = textureList;
        }

        public override void Start(params int[] parameters)
        {
            foreach (KeyValuePair<string, string> pair in _textureList)
            {
                try
                {
                    Console.Write("Converting " + pair.Key + ".xnb -> " + pair.Value + "... ");

                    Texture2D originalTexture = Loader.LoadTexture(pair.Key, Loader.ContentGroup.LEVEL);

                    System.IO.FileStream fileStream = System.IO.File.Create(pair.Value);
                    originalTexture.SaveAsPng(fileStream, originalTexture.Width, originalTexture.Height);
                    fileStream.Dispose();
                    originalTexture.Dispose();

                    System.Diagnostics.Trace.WriteLine("Success!");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed!");
                    Console.WriteLine(ex.Message);
                }
            }

            // This is reached after the loop no matter how many entries failed, because every
            // exception inside the loop is caught.
            HeroGame.Self.Exit();
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);

            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            spriteBatch.End();
        }
    }
}

/*
 * Writes each named region of the current skin's main texture out as its own PNG file and then
 * exits the game. Start walks the name and rectangle entries from the skin's texture reader. It
 * copies each rectangle's pixels into a new texture, saves it under the Skin folder by entry name,
 * disposes it and prints progress to the console. Update does nothing, and Draw only clears the
 * HUD render target to black.
 */
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace MelneTia.Scenes.SubMenus
{
    class HeroSkinCropperScene : SceneBase
    {
        public override void Start(params int[] parameters)
        {
            Skin skin = SkinManager.GetCurrentSkin();
            TextureReader reader = skin.TextureReader();

            foreach (TextureReader.TexNameAndCoord nameAndCoord in reader.GetAllNamesAndCoords())
            {
                Texture2D crop = GetAnimationCrop(skin.MainTexture, nameAndCoord);
                SaveAnimationCrop(crop, nameAndCoord);
            }

            HeroGame.Self.Exit();
        }

        private Texture2D GetAnimationCrop(Texture2D inputTexture, TextureReader.TexNameAndCoord nameAndCoord)
        {
            Console.Write("Getting texture for [" + nameAndCoord.name + "]... ");

            // The new texture has the region's size, so the color buffer below holds exactly Width
            // times Height pixels. For example, a 64 by 32 region gives 2048 colors.
            Texture2D cutoutTexture = new Texture2D(HeroGame.Self.GraphicsDevice, nameAndCoord.coord.Width, nameAndCoord.coord.Height);

            Color[] cutoutColors = new Color[cutoutTexture.Width * cutoutTexture.Height];

            // Reads only the pixels inside the region rectangle, from mip level 0 of the source
            // texture, into the buffer.
            inputTexture.GetData<Color>(0, nameAndCoord.coord, cutoutColors, 0, cutoutTexture.Width * cutoutTexture.Height);
            cutoutTexture.SetData<Color>(cutoutColors);

            Console.WriteLine("OK!");
            return cutoutTexture;
        }

        private void SaveAnimationCrop(Texture2D texture, TextureReader.TexNameAndCoord nameAndCoord)
        {
            Console.Write("Saving texture for [" + nameAndCoord.name + "]... ");

            // The output file is named after the entry, so two entries with the same name write to
            // the same file and the later one replaces the earlier.
            System.IO.FileStream fileStream = System.IO.File.Create("Skin/" + nameAndCoord.name + ".png");
            texture.SaveAsPng(fileStream, texture.Width, texture.Height);

            fileStream.Dispose();
            texture.Dispose();

            Console.WriteLine("OK!");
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

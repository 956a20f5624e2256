/*
 * Lets the player choose English or Brazilian Portuguese, and goes to Intro when a language is
 * already saved. An animated cursor marks one of two text rows, and the parity of currentOption
 * decides which. Confirming stores the choice in the options, applies it, saves it and plays the
 * cursor's confirm animation. Ninety updates after confirming, the scene moves on to Intro.
 */
#region

using System;
using System.IO;
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Scenes
{
    /// <summary>
    ///   Cena selecionar linguagem
    /// </summary>
    internal class LanguageSelection : SceneBase
    {
        private Object2D barras;
        private Object2D littleSword;
        private Int32 currentOption;
        private FontRenderer font;
        private String textEN;
        private String textPT;
        private Animation cursor;
        private Animation cursorSelect;
        private Vector2 cursorPosition;
        private Int32 counter;
        private bool selected;

        public override void Start(params int[] parameters)
        {
            // SetScene is requested here, but Start still runs to the end, so every asset below is
            // loaded in both cases.
            if (Save.CurrentOptions.languageSet)
            {
                SceneManager.SetScene(new Intro());
            }


            barras = new Object2D(Loader.LoadTexture("Objects/barra loading", Loader.ContentGroup.LEVEL))
            {
                Position = new Vector2(426, 180)
            };

            littleSword = new Object2D(Loader.LoadTexture("Menu/sword", Loader.ContentGroup.LEVEL))
            {
                effect = SpriteEffects.FlipHorizontally
            };

            cursor = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
            // The cursor sheet holds six frames in a row. Idle repeats frame 0 five times and then
            // steps through frames 1 to 5, while enfiando holds frame 0.
            cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new[] { 0 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            cursor.SetAnimation("idle");

            cursorSelect = new Animation(Loader.LoadTexture("Mapa/cursor select", Loader.ContentGroup.LEVEL));
            // cursorSelect frames come from a 4 by 5 grid. Its enfiando variant stops on the last
            // frame, which later sets animationEnded.
            cursorSelect.AddAnimationC("idle", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Animation.LoopType.InfiniteLoop, -1, 0, 0, 0, null);
            cursorSelect.AddAnimationC("enfiando", cursorSelect.spriteSheet.Width / 4, cursorSelect.spriteSheet.Height / 5, 20, 2, Animation.LoopType.FixedLastFrame, -1, 0, 0, 0, null);
            cursorSelect.SetAnimation("idle");
            // Width / 12 is half of one frame, since a frame is Width / 6. That puts the origin at
            // the bottom centre of a frame. Both animations share this origin and a rotation of
            // about −π/2 radians, so they overlap.
            cursor.origin.X = cursor.spriteSheet.Width / 12;
            cursor.origin.Y = cursor.spriteSheet.Height;
            cursorSelect.origin = cursor.origin;
            cursor.rotation = -1.57f;
            cursorSelect.rotation = -1.57f;

            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
            textEN = "English";
            textPT = "Português (Brasil)";

            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);            
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);

            barras.Draw(spriteBatch);
            font.DrawText(spriteBatch, barras.Position + new Vector2(0, -20), textEN, Color.White, FontRenderer.TextAlignment.Center);
            font.DrawText(spriteBatch, barras.Position + new Vector2(0, 3), textPT, Color.White, FontRenderer.TextAlignment.Center);
            cursor.Draw(spriteBatch, cursorPosition);
            cursorSelect.Draw(spriteBatch, cursorPosition);

            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }

        public override void Update(GameTime gameTime)
        {
            // Only one animation advances per update: cursor while it is idle, and cursorSelect
            // once a confirm has switched both to enfiando.
            if (cursor.currentAnimation.name == "idle")
            {
                cursor.Update();
            }
            else
            {
                cursorSelect.Update();
            }

            // Even values mark the English row and odd values the Portuguese row. C# keeps the
            // sign in %, so one DOWN from 0 gives −1, and −1 % 2 is −1, not 0, which picks the
            // Portuguese row.
            if (currentOption % 2 == 0)
            {
                cursorPosition = barras.Position + new Vector2(-85, -14);
            }
            else
            {
                cursorPosition = barras.Position + new Vector2(-85, 10);
            }

            // With two options, UP and DOWN each only flip parity; the counter itself has no
            // bounds.
            if (Controller.KeyPressed(KeyAction.Command.UP))
            {
                currentOption++;
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }
            if (Controller.KeyPressed(KeyAction.Command.DOWN))
            {
                currentOption--;
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }

            if (Controller.IsSelectPressed())
            {
                SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                cursor.SetAnimation("enfiando");
                cursorSelect.SetAnimation("enfiando");
                // The same parity test picks the stored language name. The options are applied and
                // saved before the scene leaves.
                Save.CurrentOptions.Language = currentOption % 2 == 0 ? "English" : "Portugues";
                Save.CurrentOptions.languageSet = true;
                Save.ApplyOptions();
                LanguageManager.SetActualLanguage(Save.CurrentOptions.Language);
                Save.SaveOptions();
                selected = true;
                // Another confirm during the wait resets counter, so the 90 updates start over.
                counter = 0;
            }
            // Once the select animation reaches its fixed last frame, both animations return to
            // idle, so the cursor animates again while the exit timer runs.
            if (cursorSelect.animationEnded)
            {
                cursor.SetAnimation("idle");
                cursorSelect.SetAnimation("idle");
            }

            if (selected)
            {
                counter++;
                if (counter >= 90)
                {
                    SceneManager.SetScene(new Intro());
                }
            }
        }
    }
}

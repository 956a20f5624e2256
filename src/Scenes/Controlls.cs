/*
 * Shows a controls submenu over a layered menu background. It draws two background textures with a
 * faded, vertically flipped sword sprite between them, then hands input and drawing to an
 * InGameControlls menu supplied from outside. SetInGameControlls must run before Start, because
 * Start configures that menu and throws if none was given.
 */
using System;
using MelneTia.Core;
using MelneTia.Scenes.Controls;
using MelneTia.Scenes.SubMenus;
using Microsoft.Xna.Framework;
using static MelneTia.HeroGame;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.Scenes
{
    class Controlls : SceneBaseSubMenu
    {
        Object2D _video;
        Texture2D _bg, _bgBack;
        InGameControlls _options;

        /// <summary>
        /// Stores the embedded menu and starts it at once, so it is ready before this scene's Start
        /// changes its background and fade fields.
        /// </summary>
        public void SetInGameControlls(InGameControlls inGameControls)
        {
            _options = inGameControls;
            _options.Start();
        }

        public override void Start(params int[] parameters){
      _bg = Loader.Load<Texture2D>("Menu/bgmainMenu"); 
      _bgBack = Loader.Load<Texture2D>("Menu/bgsubMenu"); 
      _video = new Object2D(Loader.Load<Texture2D>("Menu/sword"));
      _video.setOrigin(0, 0);
      _video.Position = new Vector2(55, 25);
      _video.alpha = 0.6f;
      _video.effect = SpriteEffects.FlipVertically;
      base.Start(parameters);
      if (_options == null)
          throw new System.InvalidOperationException("You must call SetInGameControlls before starting a Controlls Scene");
      _options.bg.visible = false;
      _options.appearing = true;
      _options.globalAlpha = 1;
    }

    public override void Update(GameTime gameTime)
    {
      // While lockControls is set, the embedded menu receives no updates at all.
      if (lockControls) return;
      
      _options.Update(gameTime);
    }

    void verifyOptionSelection()
    {

    }

    public override void Draw(SpriteBatch spriteBatch)
    {
      HeroGame.Self.GraphicsDevice.SetRenderTarget(rt);
      HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
      spriteBatch.Begin();
      spriteBatch.Draw(_bgBack, Vector2.Zero, Color.White);
      _video.Draw(spriteBatch);
      spriteBatch.Draw(_bg, Vector2.Zero, Color.White);

      _options.Draw(spriteBatch);

      spriteBatch.End();
    }

    public override void Terminate()
    {
    }
  }
}

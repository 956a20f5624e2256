/*
 * Runs the main menu. Start loads its art, font, sounds and optional background video. Each Update
 * animates the logo shine and sword cursor and, unless lockControls is set, moves the selection,
 * re-aims the cursor and acts on a confirm press. Draw composes everything into the inherited
 * render target exposed by GetTexture. Terminate disposes the video when one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BmFont;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;

namespace MelneTia.Scenes.SubMenus
{
	internal class MainMenu : SceneBaseSubMenu
	{
		/// <summary>
		/// Declaration order sets both the rows' top-to-bottom order and the wrap order for up and
		/// down.
		/// </summary>
		private enum MENUS
		{
			PLAY,
			OPTIONS,
			EXTRAS,
			DISCORD,
			EXIT
		}

		private InGameOptions _ingameOptions = new InGameOptions();

		/// <summary>
		/// Only the field initializer sets this, so calling Start again keeps the previous
		/// selection.
		/// </summary>
		private MENUS _atualOption = MENUS.PLAY;

		private Object2D _play,
			_discord,
			_options,
			_exit,
			_frame,
			_extras,
			_logo,
			_logoTop,
			_reflexo,
			_definitiveEdition;

		private Animation _sword;
		private Vector2 _swordPosition;
		private Vector2 _swordOffset;

		private Texture2D _bg,
			_bgBack;

		/// <summary>
		/// Frames left before the next shine sweep; while this is positive the shine waits left of
		/// the logo.
		/// </summary>
		private int _counterReflexo;

		private Video _video1;
		private Queue<int> _videosRandomizados;

		BmFont.FontRenderer _versionFont;

		public override void Start(params int[] parameters)
		{
			_frame = new Object2D(Loader.Load<Texture2D>("Menu/frame", Loader.ContentGroup.LEVEL));
			_frame.Position = new Vector2(554, 200);
			_play = new Object2D(Loader.LoadLanguageDependentTexture("Menu/inicio", Loader.ContentGroup.LEVEL));
			_options = new Object2D(Loader.LoadLanguageDependentTexture("Menu/opcoes", Loader.ContentGroup.LEVEL));
			_bg = Loader.Load<Texture2D>("Menu/bgmainMenu", Loader.ContentGroup.LEVEL);
			_bgBack = Loader.Load<Texture2D>("Menu/bgsubMenu", Loader.ContentGroup.LEVEL);
			_definitiveEdition = new Object2D(Loader.LoadLanguageDependentTexture("Menu/definitive", Loader.ContentGroup.LEVEL));
			_definitiveEdition.Position = new Vector2(552, 117);

			_logo = new Object2D(Loader.LoadLanguageDependentTexture("Menu/logo",Loader.ContentGroup.LEVEL));
			_logo.Position = new Vector2(554, 80);
			_logoTop = new Object2D(Loader.LoadLanguageDependentTexture("Menu/logoTop", Loader.ContentGroup.LEVEL));
			_logoTop.Position = new Vector2(554 + 15, 080);

			_reflexo = new Object2D(Loader.Load<Texture2D>("Menu/reflexo_logo", Loader.ContentGroup.LEVEL));
			_reflexo.Position = new Vector2(479, 80);
			_counterReflexo = 90;

			_play.Position.X = _options.Position.X = _frame.Position.X;

			_extras = new Object2D(Loader.LoadLanguageDependentTexture("Menu/extras", Loader.ContentGroup.LEVEL));
			_extras.Position.X = _play.Position.X;

			_exit = new Object2D(Loader.LoadLanguageDependentTexture("Menu/sair", Loader.ContentGroup.LEVEL));
			_exit.Position.X = _extras.Position.X;

			_discord = new Object2D(Loader.LoadTexture("Menu/Discord", Loader.ContentGroup.LEVEL));
			_discord.Position.X = _extras.Position.X;

			_versionFont = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));

			// Point sampling on sampler 0 keeps scaled pixel art from being smoothed.
			HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

			PositionOptions();

			_sword = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
			// Each frame is a sixth of the sheet's width; the idle sequence holds frame 0 for five
			// steps, then plays frames 1 to 5.
			_sword.AddAnimationC("idle", _sword.spriteSheet.Width / 6, _sword.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			_sword.AddAnimationC("enfiando", _sword.spriteSheet.Width / 6, _sword.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			_sword.SetAnimation("idle", false);
			_swordPosition = new Vector2(_play.Position.X + 60, _play.Position.Y + 2);
			_sword.rotation = MathHelper.ToRadians(90);
			_swordOffset = new Vector2(26, 13);

			_videosRandomizados = new Queue<int>();

			// The video is created once per instance, so a later Start reuses it rather than
			// loading it again.
			if (Menu.LoadVideo && _video1 == null)
			{
				_video1 = Video.Create("Content/Objects/Videos/", "menu");
				_video1.videoObject.Position = new Vector2(161, 25);
				_video1.videoObject.alpha = 0.5f;
				_video1.IsLooping = true;
				_video1.Play();
			}



			SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);


			// Places the cursor beside the current option before the first Draw.
			VerifyOptionPosition();

			// The base call clears lockControls.
			base.Start(parameters);
		}

		private void PositionOptions()
		{
			Vector2 pos = _frame.Position;
			// Rows start 20 pixels below a point half the frame's height above its position and
			// are spaced 20 apart, with options and extras nudged one pixel. For example, a
			// 120-pixel frame at Y 200 puts play at 160 and exit at 240.
			pos.Y -= _frame.Height / 2;
			pos.Y += 20; //frame offset
			int yOffSetDistance = 20;

			_play.Position.Y = pos.Y;
			_options.Position.Y = pos.Y + yOffSetDistance + 1;
			_extras.Position.Y = pos.Y + yOffSetDistance * 2 - 1;
			_discord.Position.Y = pos.Y + yOffSetDistance * 3;
			_exit.Position.Y = pos.Y + yOffSetDistance*4;
		}

		private void UpdateVideos(GameTime gameTime)
		{
			if (Menu.LoadVideo)
			{
				_video1.Update(gameTime);
			}
		}

		public override void Update(GameTime gameTime)
		{

			if (Menu.LoadVideo)
			{
				UpdateVideos(gameTime);
			}
			UpdateReflexo();

			_sword.Update();
			// Animation keeps running while controls are locked; only input handling stops.
			if (lockControls) return;
			// The change step runs before the position step, so the cursor follows a new selection
			// on the same frame, before the confirm check.
			VerifyOptionChange();
			VerifyOptionPosition();
			VerifyOptionSelection();
		}

		private void UpdateReflexo()
		{
			// The counter is tested before it is decremented, so from 90 the shine stays at X 449
			// for 90 updates and then moves 6 pixels per update. From 449 it needs 42 updates to
			// pass 700, where a new wait of 300 to 480 frames is drawn.
			if (_counterReflexo-- > 0)
			{
				_reflexo.Position = new Vector2(479 - 30, 80);
				return;
			}

			_reflexo.Position.X += 6;
			if (_reflexo.Position.X > 553+147)//700
			{
				_counterReflexo = RNG.NextInt(300, 480);
			}
		}

		private void VerifyOptionChange()
		{
			if (Controller.KeyPressed(KeyAction.Command.UP))
			{
				int atualmenuindex = (int)_atualOption;
				atualmenuindex--;
				// Up from the first entry wraps to the last, and down from the last wraps to the
				// first.
				if (atualmenuindex < 0) atualmenuindex = Enum.GetValues(typeof(MENUS)).Length - 1;
				_atualOption = (MENUS)atualmenuindex;
				SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
			}

			if (Controller.KeyPressed(KeyAction.Command.DOWN))
			{
				int atualmenuindex = (int)_atualOption;
				atualmenuindex++;
				if (atualmenuindex > Enum.GetValues(typeof(MENUS)).Length - 1) atualmenuindex = 0;
				_atualOption = (MENUS)atualmenuindex;
				SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
			}
		}

		private void VerifyOptionPosition()
		{
			switch (_atualOption)
			{
				default: return;
				case MENUS.PLAY:
					_swordPosition = _play.Position + new Vector2(_play.Width / 2 + 30, 0 + 2);
					break;
				case MENUS.OPTIONS:
					_swordPosition = _options.Position + new Vector2(_options.Width / 2 + 30, 0);
					break;
				case MENUS.EXTRAS:
					_swordPosition = _extras.Position + new Vector2(_extras.Width / 2 + 30, 0 + 2);
					break;
				case MENUS.DISCORD:
					_swordPosition = _discord.Position + new Vector2(_discord.Width / 2 + 30, 0);
					break;
				case MENUS.EXIT:
					_swordPosition = _exit.Position + new Vector2(_exit.Width / 2 + 30, 0);
					break;
			}
		}

		private void VerifyOptionSelection()
		{
			if (!Controller.IsSelectPressed()) return;
			// The confirm sound plays on every press, before the option is handled.
			SoundManager.PlaySound("Confirm 2", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
			switch (_atualOption)
			{
				default: return;
				case MENUS.PLAY:
					Menu.SetSubMenu(Menu.SubMenu.SaveSelect);
					break;
				case MENUS.OPTIONS:
					// The options screen receives this menu's own InGameOptions instance before it
					// is shown.
					Menu.SetInGameOptionsOnOptionsSubScene(_ingameOptions);
					Menu.SetSubMenu(Menu.SubMenu.Options);
					break;
				case MENUS.EXTRAS:
					Menu.SetSubMenu(Menu.SubMenu.Armory);
					break;
				case MENUS.DISCORD:
					System.Diagnostics.Process.Start("https://discord.gg/exampleinvite");
					break;
				case MENUS.EXIT:
					HeroGame.Self.Exit();
					break;
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			// Everything goes into rt, cleared to transparent, inside this method's own Begin and
			// End pair, so it must be called outside any open SpriteBatch batch.
			HeroGame.Self.GraphicsDevice.SetRenderTarget(rt);
			HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
			spriteBatch.Begin();
			spriteBatch.Draw(_bgBack, Vector2.Zero, Color.White);

			if (Menu.LoadVideo)
			{
				_video1.Draw(spriteBatch, 0.5f);
			}

			spriteBatch.Draw(_bg, Vector2.Zero, Color.White);
			_logo.Draw(spriteBatch);
			// The shine is drawn between the logo and its top layer, so the top layer covers it.
			_reflexo.Draw(spriteBatch);
			_logoTop.Draw(spriteBatch);

			_extras.Draw(spriteBatch);
			_discord.Draw(spriteBatch);
			_exit.Draw(spriteBatch);

			_frame.Draw(spriteBatch);
			_play.Draw(spriteBatch);
			_options.Draw(spriteBatch);

			_definitiveEdition.Draw(spriteBatch);

			// The fixed (26, 13) offset is added at draw time on top of the per-option cursor
			// position.
			_sword.DrawCentered(spriteBatch, _swordPosition + _swordOffset);

			_versionFont.DrawText(spriteBatch, new Vector2(466, 276), HeroGame.Version, new Color(78, 65, 49), BmFont.FontRenderer.TextAlignment.Left);

			spriteBatch.End();
		}

		public override void Terminate()
		{
			if (_video1 != null)
			{
				_video1.Dispose();
			}
		}
	}
}

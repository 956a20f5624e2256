/*
 * Shows a loading screen while a new Sandbox stage is built on a background thread. Start picks a
 * random loading tip from keys built from the world number and the abilities in the current save,
 * loads the font, bar and walking hero sprite, pauses the scene sound and music channel groups,
 * then starts the worker thread. The worker preloads cutscene videos and sounds for a few worlds
 * and stages, then runs Sandbox.Start. Update notices when the thread has ended, and Draw fades
 * the screen out, makes the sandbox the current scene and unpauses the sound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes
{
	/// <summary>
	/// Takes at least three int parameters: world, stage, and a third that is read but not used.
	/// </summary>
	internal class StageLoading : SceneBase
	{
		private AnimatedObject anim;

		private Object2D barras;

		/// <summary>
		/// Lines of the chosen tip after splitting on '#'; Draw shows at most the first two.
		/// </summary>
		private string[] texts;

		/// <summary>
		/// Runs StartTreco; Update polls it and Terminate aborts it.
		/// </summary>
		public Thread loadThread;

		/// <summary>
		/// Built and started off the main thread, handed to SceneManager.current once the fade
		/// ends, then cleared.
		/// </summary>
		private Sandbox newSandbox;

		private BmFont.FontRenderer font;

		/// <summary>
		/// Set once by Update when the load thread stops, and never reset; from then on each Draw
		/// fades the screen a step.
		/// </summary>
		private bool isFinished;

		public override void Start(params int[] parameters)
		{
			int val = parameters[0];
			int val2 = parameters[1];
			// Reading index 2 still throws if fewer than three parameters are passed.
			_ = parameters[2];
			List<string> list = new List<string>();
			// Builds keys as prefix plus index, so this adds normal0 to normal21. With world 1 the
			// list ends with 22 + 6 + 6 = 34 entries, each world1_ key twice, so each of those is
			// twice as likely to be picked as any normal key.
			RegisterLoadingStrings(list, "normal", 22);
			// Worlds outside 0 to 11 add no world keys, leaving only the normal tips and any
			// ability tips.
			switch (val)
			{
			case 0:
				RegisterLoadingStrings(list, "world0_", 1);
				RegisterLoadingStrings(list, "world0_", 1);
				RegisterLoadingStrings(list, "world0_", 1);
				RegisterLoadingStrings(list, "world0_", 1);
				break;
			case 1:
				RegisterLoadingStrings(list, "world1_", 6);
				RegisterLoadingStrings(list, "world1_", 6);
				break;
			case 2:
				RegisterLoadingStrings(list, "world2_", 6);
				RegisterLoadingStrings(list, "world2_", 6);
				break;
			case 3:
				RegisterLoadingStrings(list, "world3_", 5);
				RegisterLoadingStrings(list, "world3_", 5);
				break;
			case 4:
				RegisterLoadingStrings(list, "world4_", 5);
				RegisterLoadingStrings(list, "world4_", 5);
				break;
			case 5:
				RegisterLoadingStrings(list, "world5_", 6);
				RegisterLoadingStrings(list, "world5_", 6);
				break;
			case 6:
				RegisterLoadingStrings(list, "world6_", 5);
				RegisterLoadingStrings(list, "world6_", 5);
				break;
			case 7:
				RegisterLoadingStrings(list, "world7_", 3);
				RegisterLoadingStrings(list, "world7_", 3);
				break;
			case 8:
				RegisterLoadingStrings(list, "world8_", 3);
				RegisterLoadingStrings(list, "world8_", 3);
				break;
			case 9:
				RegisterLoadingStrings(list, "world9_", 3);
				RegisterLoadingStrings(list, "world9_", 3);
				break;
			case 10:
				RegisterLoadingStrings(list, "world10_", 7);
				RegisterLoadingStrings(list, "world10_", 7);
				break;
			case 11:
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				RegisterLoadingStrings(list, "world11_", 1);
				break;
			}
			// Each ability in the save adds two tip keys, such as fireball0 and fireball1.
			if (Save.CurrentSave.saveInfo.hasFireball)
			{
				RegisterLoadingStrings(list, "fireball", 2);
			}
			if (Save.CurrentSave.saveInfo.hasInvisPot)
			{
				RegisterLoadingStrings(list, "invis", 2);
			}
			if (Save.CurrentSave.saveInfo.hasShieldUpgrade)
			{
				RegisterLoadingStrings(list, "shield", 2);
			}
			if (Save.CurrentSave.saveInfo.hasDash)
			{
				RegisterLoadingStrings(list, "dash", 2);
			}
			if (Save.CurrentSave.saveInfo.hasDoubleJump)
			{
				RegisterLoadingStrings(list, "doublejump", 2);
			}
			if (Save.CurrentSave.saveInfo.hasHookshot)
			{
				RegisterLoadingStrings(list, "hookshot", 2);
			}
			if (Save.CurrentSave.saveInfo.hasCrossbow)
			{
				RegisterLoadingStrings(list, "crossbow", 2);
			}
			// The random key is resolved to text by LanguageManager; a '#' in that text breaks it
			// into lines.
			string loadingString = LanguageManager.GetLoadingString(list.GetRandomElement(RNG.rand));
			texts = loadingString.Split('#');
			font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
			barras = new Object2D(Loader.LoadTexture("Objects/barra loading", Loader.ContentGroup.LEVEL));
			barras.Position = new Vector2(426f, 180f);
			Skin currentSkin = SkinManager.GetCurrentSkin();
			anim = new AnimatedObject(currentSkin.MainTexture);
			TextureReader textureReader = currentSkin.TextureReader();
			anim.animation.AddAnimationC("walk", textureReader.GetTxCoords("walk"), 6, 6, Animation.LoopType.InfiniteLoop, 0, -1, null);
			anim.animation.SetAnimation("walk", false);
			newSandbox = new Sandbox();
			// Both groups stay paused until Draw hands over the finished sandbox.
			ChannelGroupManager.SceneSound.setPaused(paused: true);
			ChannelGroupManager.SceneMusic.setPaused(paused: true);
			newSandbox.currentWorld = val;
			newSandbox.currentStage = val2;
			// The whole parameters array goes to the thread, which passes it on to Sandbox.Start.
			loadThread = new Thread(StartTreco);
			loadThread.Start(parameters);
		}

		private void StartTreco(object param)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// Cleared on every load so that only a world 0 load leaves this video set.
			CutSceneVilaNpcs.staticVideo = null;
			// Each video is created, played and paused at once, staying in the cutscene type's
			// static field for later use; the stopwatch logs time spent so far.
			if (newSandbox.currentWorld == 0)
			{
				Trace.WriteLine("Loading video 1princesa");
				CutSceneLagrimasDaMorena.staticVideo = Video.Create("Content/Objects/Videos/", "1princesa");
				CutSceneLagrimasDaMorena.staticVideo.Play();
				CutSceneLagrimasDaMorena.staticVideo.Pause();
				Trace.WriteLine($"1princesa loaded: {stopwatch.ElapsedMilliseconds}");
				Trace.WriteLine("Loading video 0princesa");
				CutSceneVilaNpcs.staticVideo = Video.Create("Content/Objects/Videos/", "0princesa");
				CutSceneVilaNpcs.staticVideo.Play();
				CutSceneVilaNpcs.staticVideo.Pause();
				Trace.WriteLine($"0princesa loaded: {stopwatch.ElapsedMilliseconds}");
				SoundManager.CreateSound("cutsound", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				SoundManager.CreateSound("videoSound", "Content/Music/0/Act1/Prologo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				SoundManager.CreateSound("cutsound2", "Content/Music/0/Act1/" + LanguageManager.GetMelodiesPath() + "Cut-2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				Trace.WriteLine("Loading video Prologo");
				CutSceneVilaPrincesa.staticVideo = Video.Create("Content/Objects/Videos/", "Prologo");
				CutSceneVilaPrincesa.staticVideo.Play();
				CutSceneVilaPrincesa.staticVideo.Pause();
				Trace.WriteLine($"0princesa loaded: {stopwatch.ElapsedMilliseconds}");
			}
			if (newSandbox.currentWorld == 7 && newSandbox.currentStage == 3)
			{
				Trace.WriteLine("Loading video 73princesa");
				Cutscene73SwordAndSorcery.staticVideo = Video.Create("Content/Objects/Videos/", "73princesa");
				Cutscene73SwordAndSorcery.staticVideo.Play();
				Cutscene73SwordAndSorcery.staticVideo.Pause();
				Trace.WriteLine($"73princesa loaded: {stopwatch.ElapsedMilliseconds}");
			}
			if (newSandbox.currentWorld == 9 && newSandbox.currentStage == 3)
			{
				Trace.WriteLine("Loading video lightvilla");
				VideoEndDLCMortos.staticVideo = Video.Create("Content/Levels/9/", "lightvilla");
				VideoEndDLCMortos.staticVideo.Play();
				VideoEndDLCMortos.staticVideo.Pause();
				Trace.WriteLine($"lightvilla loaded: {stopwatch.ElapsedMilliseconds}");
			}
			// Same array that Start received, so world and stage come from indices 0 and 1 here
			// too.
			int[] parameters = (int[])param;
			newSandbox.Start(parameters);
			stopwatch.Stop();
			Console.WriteLine($"Level Loading in: {stopwatch.ElapsedMilliseconds}ms");
		}

		private void RegisterLoadingStrings(List<string> stringList, string indexPrefix, int stringCount)
		{
			// For prefix "dash" and count 2 this adds "dash0" and "dash1"; a count of 0 adds
			// nothing.
			for (int i = 0; i < stringCount; i++)
			{
				stringList.Add(indexPrefix + i.ToString());
			}
		}

		public override void Update(GameTime gameTime)
		{
			anim.Update(gameTime);
			// IsAlive is false once StartTreco has returned or the thread was aborted.
			if (!isFinished && !loadThread.IsAlive)
			{
				isFinished = true;
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if (isFinished)
			{
				// Lowers alpha by 0.05 per Draw, not per Update; from 1 it takes 20 Draw calls to
				// reach 0. The bar and text share this alpha.
				anim.animation.alpha = anim.animation.alpha.StepTowards(0f, 0.05f);
				barras.alpha = anim.animation.alpha;
				if (anim.animation.alpha <= 0f)
				{
					// Hands control to the loaded sandbox, then unpauses the sound the load had
					// paused.
					SceneManager.current = newSandbox;
					newSandbox = null;
					ChannelGroupManager.SceneSound.setPaused(paused: false);
					ChannelGroupManager.SceneMusic.setPaused(paused: false);
				}
			}
			// Drawing is skipped when the device is not in its normal state; the fade and handoff
			// above still run.
			if (HeroGame.Self.GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal)
			{
				// Draws into the HUD render target after clearing it to black.
				HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
				HeroGame.Self.GraphicsDevice.Clear(Color.Black);
				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
				anim.animation.DrawCentered(spriteBatch, new Vector2(809f, 296f));
				font.DrawText(spriteBatch, barras.Position + new Vector2(0f, -20f), texts[0], Color.White * barras.alpha, FontRenderer.TextAlignment.Center);
				// A tip without '#' has one line, so the second line is only drawn when present.
				if (texts.Length > 1)
				{
					font.DrawText(spriteBatch, barras.Position + new Vector2(0f, 3f), texts[1], Color.White * barras.alpha, FontRenderer.TextAlignment.Center);
				}
				barras.Draw(spriteBatch);
				spriteBatch.End();
			}
		}

		public override void Terminate(bool releaseSounds, SceneBase nextScene)
		{
			// Stops a load still in progress if this scene is terminated before handoff.
			loadThread.Abort();
			base.Terminate(releaseSounds, nextScene);
		}
	}
}

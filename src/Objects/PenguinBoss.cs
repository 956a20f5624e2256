/*
 * Runs a penguin boss fight as a named-state machine whose state names match Spriter animation
 * names, so each ChangeState plays the matching animation and the animator's start and finish
 * callbacks drive most transitions. The boss stands on a pillar playing flag animations while a
 * PenguinLineSpawner sends lines of minions out of pits, then after a set number of lines it jumps
 * down, grumps, launches and slides across the floor. It enters Limbo when SetLimboState(true) is
 * called, and eventually jumps back up to the pillar. Remaining life ratio scales wave counts,
 * delays and repetitions, and below 0.65 the boss aims more at the hero and animates faster. Death
 * ends the music loop, clears minions, grants achievements and, after a timer, saves and moves the
 * game to another stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.HUD;
using MelneTia.Objects.GameObjects;
using static MelneTia.Save;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects
{
	internal class PenguinBoss : Enemy, IHealthBar
	{
		/// <summary>
		/// Static, so every instance shares it; the constructor sets it true and any hit that lands
		/// on the hero in VerifyHurtHero clears it, which gates the Steam achievement in
		/// OnFinishMorte.
		/// </summary>
		public static bool CanRecieveAchievement;
		private readonly List<Effect> _effectList = new List<Effect>();
		/// <summary>
		/// Separate tint shader for the pillar shading applied in Draw; the constructor caches its
		/// tintColor parameter.
		/// </summary>
		private readonly Effect _pillarTint = Loader.Load<Effect>("Shaders/Tint", Loader.ContentGroup.LEVEL);
		/// <summary>
		/// Mirrors the animation by writing Scale.X as -1 or 1 while keeping Y; the getter compares
		/// exactly with -1, matching what the setter writes.
		/// </summary>
		public bool flipHorizontal
		{
			get
			{
				return animation.Scale.X == -1f;
			}
			set
			{
				animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y);
			}
		}
		public bool flipVertical
		{
			get
			{
				return animation.Scale.Y == -1f;
			}
			set
			{
				animation.Scale = new Vector2(animation.Scale.X, value ? -1 : 1);
			}
		}
		/// <summary>
		/// MAXHP is a float, so the result is fractional; it starts at 59/60, about 0.98, because
		/// the constructor sets HP to 59.
		/// </summary>
		public float LifeRatio
		{
			get { return HP/MAXHP; }
		}

		/// <summary>
		/// With MAXHP 60 and Hurt subtracting 1 per hit, this is true by the time HP reaches 38
		/// (38/60 ≈ 0.63).
		/// </summary>
		public bool IsPissed
		{
			get
			{
				 return LifeRatio < 0.65f;
			}
		}

		/// <summary>
		/// Besides drawing, the animator supplies the collision_bound and hitbox rectangles and the
		/// inInvul var; Update, Draw and CalculateCollisionBounds each copy Position into it before
		/// use.
		/// </summary>
		private ShadedMonoGameAnimator animation;
		private Rectangle _hurtBounds;
		private EffectParameter _tintEffectColor;
		private EffectParameter _pillarTintEffectColor;
		private BossHealthBar _bossHealthBar;
		private Hero _hero;
		private Color _pillarTintColor;
		private WindStorm _windstorm;
		private float _colorizeFactor;
		/// <summary>
		/// Set by a coin flip in OnFinishGrump or copied from a pit in Slide; it picks the Right or
		/// Left state names and the sign of Velocity.X.
		/// </summary>
		public PenguinSlideDirection PenguinSlideDirection;
		/// <summary>
		/// Set the first time Idle finds the spawner ready and no spawned minions; ControlCamera
		/// does nothing until then.
		/// </summary>
		private bool _fightStarted;
		private PenguinLineSpawner _penguinLineSpawner;
		private PenguinPillar _pillar;
		/// <summary>
		/// Drives the pillar tint in Draw: true fades it toward 0.15, false toward 0.
		/// </summary>
		private bool _onPillar;
		/// <summary>
		/// Queue of flag state names built by SpawnLine and drained one per finished flag animation
		/// by VerifyNextFlagAnimation.
		/// </summary>
		private List<string> FlagAnimations = new List<string>();
		private List<PenguinPit> _penguinPits;
		private List<PenguinMinion> _allPenguins;
		/// <summary>
		/// Starts as every minion in the scene; Idle, Limbo and JumpAirUp wait while it holds any
		/// entry, and Morte sends each entry to its dead state.
		/// </summary>
		public List<PenguinMinion> SpawnedPenguins;
		public List<PenguinMinion> DespawnedPenguins;
		private CustomMarker _upperPart;
		private CustomMarker _lowerPart;
		private Vector2 _initialPos;
		private int WaveCounts;
		/// <summary>
		/// Remaining ledge hops for the current slide, spent by VerifyJumpOnEdge.
		/// </summary>
		public int JumpCounts;
		public FMOD.Channel bossMusic;
		private float tintLevel = 0.15f;
		public float MAXHP;
		private int _idleIntroCounter;
		private int _saluteCounter;
		/// <summary>
		/// Lines still to spawn from the pillar before Idle switches to JumpReady; refilled by
		/// SetWavesCount.
		/// </summary>
		private int spwnlinesUntilAngry;
		private int spawnCounter;
		private int groumpTimes;
		/// <summary>
		/// Countdown before the JumpAirUp leap; the leap fires when it reaches exactly 0 and
		/// negative values afterwards mean the leap is under way.
		/// </summary>
		private int _timerToJump;
		/// <summary>
		/// Limbo entries left; SetLimboState post-decrements it and sends the boss to JumpAirUp
		/// when it reads 0.
		/// </summary>
		private int _timesOnLimbo;
		private int _limboTimerToAction;

		public PenguinBoss()
			: base(null,
				null)
		{
			var file = new System.IO.StreamReader("Content/Enemies/DLC_MINIBOSS/genpenguin/genpenguin_frames.scml");
			var spriter = SpriterReader.Default.Read(file.ReadToEnd());
			var providerFactory = new DefaultProviderFactory<ISprite, string>(new SpriterDotNet.Config());

			// Every image and sound listed in the Spriter data is registered on the provider
			// factory before the animator below is built from that factory.
			RegisterTextures(spriter, "Enemies/DLC_MINIBOSS/genpenguin", providerFactory);

			animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
			animation.Position = Position;
			this.animation.DrawOffset.Y = 1;

			_tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];
			_pillarTintEffectColor = _pillarTint.Parameters["tintColor"];

			CanRecieveAchievement = true;

			collidesWithSolid = true;
			ignoresSemiSolid = true;
			isSolid = false;

			_penguinLineSpawner = new PenguinLineSpawner(this);

			// State names double as animation names, so each key here must exist in the Spriter
			// entity. The Fast flag variants and both directions of Launch and Slide share their
			// handlers.
			AddState("IdleIntro", UpdateIdleIntro);
			AddState("Intro", UpdateIntro);
			AddState("Idle", UpdateIdle);
			AddState("Morte", UpdateMorte);
			AddState("FlagLeft", UpdateFlagLeft);
			AddState("FlagRight", UpdateFlagRight);
			AddState("FlagBoth", UpdateFlagBoth);
			AddState("FlagLeftFast", UpdateFlagLeft);
			AddState("FlagRightFast", UpdateFlagRight);
			AddState("FlagBothFast", UpdateFlagBoth);
			AddState("Grump", UpdateGrump);
			AddState("JumpReady", UpdateJumpReady);
			AddState("JumpAir", UpdateJumpAir);
			AddState("LaunchLeft", UpdateLaunch);
			AddState("LaunchRight", UpdateLaunch);
			AddState("SlideLeft", UpdateSlide);
			AddState("SlideRight", UpdateSlide);
			AddState("Limbo", UpdateLimbo);
			AddState("JumpAirUp", UpdateJumpAirUp);

			// Limbo gets a start callback but no finish callback; in this class it ends when
			// UpdateLimbo starts a slide or SetLimboState sends the boss to JumpAirUp.
			animation.AddStartCallback("IdleIntro", OnStartIdleIntro);
			animation.AddStartCallback("Intro", OnStartIntro);
			animation.AddStartCallback("Idle", OnStartIdle);
			animation.AddStartCallback("Morte", OnStartMorte);
			animation.AddStartCallback("FlagLeft", OnStartFlagLeft);
			animation.AddStartCallback("FlagRight", OnStartFlagRight);
			animation.AddStartCallback("FlagBoth", OnStartFlagBoth);
			animation.AddStartCallback("FlagLeftFast", OnStartFlagLeft);
			animation.AddStartCallback("FlagRightFast", OnStartFlagRight);
			animation.AddStartCallback("FlagBothFast", OnStartFlagBoth);
			animation.AddStartCallback("Grump", OnStartGrump);
			animation.AddStartCallback("JumpReady", OnStartJumpReady);
			animation.AddStartCallback("JumpAir", OnStartJumpAir);
			animation.AddStartCallback("LaunchLeft", OnStartLaunch);
			animation.AddStartCallback("LaunchRight", OnStartLaunch);
			animation.AddStartCallback("SlideLeft", OnStartSlide);
			animation.AddStartCallback("SlideRight", OnStartSlide);
			animation.AddStartCallback("Limbo", OnStartLimbo);
			animation.AddStartCallback("JumpAirUp", OnStartJumpAirUp);


			animation.AddFinishCallback("IdleIntro", OnFinishIdleIntro);
			animation.AddFinishCallback("Intro", OnFinishIntro);
			animation.AddFinishCallback("Idle", OnFinishIdle);
			animation.AddFinishCallback("Morte", OnFinishMorte);
			animation.AddFinishCallback("FlagLeft", OnFinishFlagLeft);
			animation.AddFinishCallback("FlagRight", OnFinishFlagRight);
			animation.AddFinishCallback("FlagBoth", OnFinishFlagBoth);
			animation.AddFinishCallback("FlagLeftFast", OnFinishFlagLeft);
			animation.AddFinishCallback("FlagRightFast", OnFinishFlagRight);
			animation.AddFinishCallback("FlagBothFast", OnFinishFlagBoth);
			animation.AddFinishCallback("Grump", OnFinishGrump);
			animation.AddFinishCallback("JumpReady", OnFinishJumpReady);
			animation.AddFinishCallback("JumpAir", OnFinishJumpAir);
			animation.AddFinishCallback("LaunchLeft", OnFinishLaunch);
			animation.AddFinishCallback("LaunchRight", OnFinishLaunch);
			animation.AddFinishCallback("SlideLeft", OnFinishSlide);
			animation.AddFinishCallback("SlideRight", OnFinishSlide);
			animation.AddFinishCallback("JumpAirUp", OnFinishJumpAirUp);

			ChangeState("IdleIntro");

			// Every life-ratio threshold in this class is measured against MAXHP 60, so the ratio
			// begins just under 1.
			HP = 59;
			MAXHP = 60f;
			SoundManager.CreateSound("Ataque_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Ataque_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Ataque_2",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Ataque_2.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Ataque_3",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Ataque_3.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Ataque_4",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Ataque_4.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Caindo no chao",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Caindo no chao.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Corneta_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Corneta_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Dano_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Dano_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Dano_2",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Dano_2.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Dano_3",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Dano_3.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Dano_4",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Dano_4.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Pulo_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Pulo_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Pulo_2",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Pulo_2.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Puto_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Puto_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Puto_2",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Puto_2.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Puto_3",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Puto_3.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Puto_4",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Puto_4.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
				
			SoundManager.CreateSound("Xinga_1",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Xinga_1.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Xinga_2",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Xinga_2.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Xinga_3",
				"Content/Enemies/DLC_MINIBOSS/genpenguin/Sound/Xinga_3.wav",
				FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			// The bar receives this instance as its IHealthBar source and is added to the HUD
			// parts.
			_bossHealthBar = new BossHealthBar(this);
			Sandbox.Self.hud.hudParts.Add(_bossHealthBar);
		// Created as a looping sound; InitMusic sets its loop window and starts it.
		SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);

		}

		/// <summary>
		/// Collects the scene objects the fight needs; First() throws if the level has no
		/// PenguinPillar, no WindStorm or no marker named UpperPart or LowerPart.
		/// </summary>
		public override void Initialize()
		{
			_hero = Sandbox.Self.hero;
			_allPenguins = Sandbox.Self.GetObjects<PenguinMinion>();
			SpawnedPenguins = Sandbox.Self.GetObjects<PenguinMinion>();
			_penguinPits = Sandbox.Self.GetObjects<PenguinPit>();
			_pillar = Sandbox.Self.GetObjects<PenguinPillar>().First();
			DespawnedPenguins = new List<PenguinMinion>();
			_windstorm = Sandbox.Self.GetObjects<WindStorm>().First();

			// At this point LifeRatio is about 0.98, which gives three lines before the first
			// jump.
			SetWavesCount();

			// JumpAirUp restarts the climb 100 below this point.
			_initialPos = Position;

			var customMarkers = Sandbox.Self.GetObjects<CustomMarker>();

			_upperPart = customMarkers.Where(cm => cm.name == "UpperPart").First();
			_lowerPart = customMarkers.Where(cm => cm.name == "LowerPart").First();

			base.Initialize();
			InitMusic();
		}

		public void InitMusic()
		{
		// Loops the theme between 12.8 s and 51.2 s; OnStartMorte later seeks to the 51.2 s loop
		// end with looping off so the track plays out from there.
		SoundManager.soundList["bossTheme"].setLoopPoints(12800,
			FMOD.TIMEUNIT.MS,
			51200,
			FMOD.TIMEUNIT.MS);
		bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);

		bossMusic.setVolume(0.6f);
		}
		/// <summary>
		/// Sound entries become SoundManager sounds keyed by their Spriter file name, loaded from
		/// the same path with .wav appended, and are linked to the factory by that key. Every other
		/// entry is loaded as a texture and registered only when Loader returns a non-null texture.
		/// </summary>
		private void RegisterTextures(Spriter spriter,
			string spriterName,
			DefaultProviderFactory<ISprite, string> providerFactory)
		{
			foreach (SpriterFolder folder in spriter.Folders)
			{
				foreach (SpriterFile file in folder.Files)
				{
					if (file.Type == SpriterFileType.Sound)
					{
						var filepath = "Content/" + FormatPath(folder, file, spriterName) + ".wav";

						SoundManager.CreateSound(file.Name, filepath, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
						providerFactory.SetSound(spriter, folder, file, file.Name);
						continue;
					}
					string texturePath = FormatPath(folder, file, spriterName);
					Texture2D texture = null;

					texture = Loader.Load<Texture2D>(texturePath, Loader.ContentGroup.LEVEL);

					if (texture != null)
					{
						var sprite = new TextureSprite(texture);
						providerFactory.SetSprite(spriter, folder, file, sprite);
					}
				}
			}
		}

		/// <summary>
		/// Builds an extensionless content path: spriterName "Enemies/DLC_MINIBOSS/genpenguin",
		/// folder "body" and file "head.png" give "Enemies/DLC_MINIBOSS/genpenguin/body/head"; an
		/// empty folder name drops the middle segment.
		/// </summary>
		private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
		{
			string fileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);

			if (String.IsNullOrEmpty(folder.Name))
			{
				return String.Format("{0}/{1}", spriterName, fileName);
			}

			return String.Format("{0}/{1}/{2}", spriterName, folder.Name, fileName);
		}

		private void OnStartIdleIntro()
		{
			_onPillar = true;
			_idleIntroCounter = 90;
		}

		/// <summary>
		/// Post-decrement with &lt;= means the switch to Intro happens on the 91st update after
		/// OnStartIdleIntro sets 90.
		/// </summary>
		private void UpdateIdleIntro()
		{
			if (_idleIntroCounter-- <= 0)
			{
				ChangeState("Intro");
			}
		}

		private void OnFinishIdleIntro()
		{
		}

		private void OnStartIntro()
		{
			_saluteCounter = 35;
			_onPillar = true;
		}

		/// <summary>
		/// The counter reads 0 on the 36th update, so the minions salute once; it then goes
		/// negative and never matches again, leaving OnFinishIntro to end the state.
		/// </summary>
		private void UpdateIntro()
		{
			if (_saluteCounter-- == 0)
			{
				foreach (PenguinMinion minion in _allPenguins)
				{
					minion.Salute();
				}
			}
		}

		/// <summary>
		/// When the Intro animation ends the boss goes Idle and every minion starts its intro
		/// slide.
		/// </summary>
		private void OnFinishIntro()
		{
			ChangeState("Idle");
			foreach (PenguinMinion minion in _allPenguins)
			{
				minion.SlideIntro();
			}
		}

		/// <summary>
		/// Maps remaining life to the number of lines spawned before the boss leaves the pillar,
		/// more as health drops: LifeRatio 0.5 gives 5, and anything under 0.3 gives 7.
		/// </summary>
		private void SetWavesCount()
		{
			if (LifeRatio >= 0.8f)
			{
				spwnlinesUntilAngry = 3;
			}
			else if (LifeRatio >= 0.6f)
			{
				spwnlinesUntilAngry = 4;
			}
			else if (LifeRatio >= 0.4f)
			{
				spwnlinesUntilAngry = 5;
			}
			else if (LifeRatio >= 0.3f)
			{
				spwnlinesUntilAngry = 6;
			}
			else
			{
				spwnlinesUntilAngry = 7;
			}
		}
		/// <summary>
		/// Draws the Idle countdown before the next line from a range that shrinks with health, 60
		/// to 90 above 0.8 down to 10 to 25 below 0.4.
		/// </summary>
		private void OnStartIdle()
		{
			if (LifeRatio >= 0.8f)
			{
				spawnCounter = RNG.NextInt(60, 90);
			}
			else if (LifeRatio >= 0.6f)
			{
				spawnCounter = RNG.NextInt(30, 60);
			}
			else if (LifeRatio >= 0.5f)
			{
				spawnCounter = RNG.NextInt(20, 40);
			}
			else if (LifeRatio >= 0.4f)
			{
				spawnCounter = RNG.NextInt(15, 30);
			}
			else
			{
				spawnCounter = RNG.NextInt(10, 25);
			}

			_onPillar = true;
		}

		/// <summary>
		/// The countdown only runs while the spawner is ready and no spawned minion remains, so
		/// lines never overlap. When it runs out, the boss spawns another line (which switches to a
		/// flag state) or, with none left, goes to JumpReady; coming back to Idle draws a new
		/// countdown.
		/// </summary>
		private void UpdateIdle()
		{
			VerifyDeath();
			if (!_penguinLineSpawner.ReadyToSpawn)
			{
				return;
			}

			if (SpawnedPenguins.Count > 0)
			{
				return;
			}
			_fightStarted = true;
			if (spawnCounter-- <= 0)
			{
				if (spwnlinesUntilAngry > 0)
				{
					SpawnLine();
					spwnlinesUntilAngry--;
				}
				else
				{
					ChangeState("JumpReady");
				}
			}
		}

		/// <summary>
		/// Pits with Elevation 0 never get jumps, and a random start jump is offered only at
		/// elevated pits. With chance 0.5, or always once IsPissed, the line aims at the hero: a
		/// hero outside the UpperPart area gets a jump-free line, while a hero inside it forces an
		/// elevated pit and at least one jump.
		/// </summary>
		private void SpawnLine()
		{
			var pit = _penguinPits.GetRandomElement(RNG.rand);
			int jumpCount = RNG.NextInt(0, 3);
			if (pit.Elevation == 0)
			{
				jumpCount = 0;
			}

			var randStartJump = false;
			if (jumpCount == 0 && pit.Elevation != 0)
			{
				randStartJump = RNG.NextBool(0.5f);
			}
			var targetHeroChance = IsPissed ? 1f : 0.5f;
			if(RNG.NextBool(targetHeroChance))
			{
				var heroInUpperPart = _upperPart.area.Contains(_hero.Position.ToPoint());
				if (!heroInUpperPart)
				{
					jumpCount = 0;
					if (pit.Elevation != 0)
					{
						randStartJump = RNG.NextBool(0.5f);
					}
				}
				else
				{
					pit = _penguinPits.Where(p => p.Elevation > 0).GetRandomElement(RNG.rand);
					randStartJump = false;
					jumpCount = jumpCount.Clamp(1, 3);
				}
			}

			// The delay handed to the spawner is the combined flag time minus animCounter:
			// jumpCount 0 gives 60 − 48 = 12, 1 gives 48 + 60 − 48 = 60, and 2 gives 48 + 102 − 54
			// = 96.
			FlagAnimations.Clear();
			int spawnLoopCounter = 0;
			int animCounter = 0;

			if (jumpCount > 0)
			{
				spawnLoopCounter += 48;
				FlagAnimations.Add("FlagBothFast");
			}

			// LeftToRight pits use FlagRight; for jumpCount 2 at such a pit the queue becomes
			// FlagBothFast, FlagRightFast, FlagBoth.
			var flagState = pit.PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? "FlagRight" : "FlagLeft";
			if (jumpCount == 2)
			{
				spawnLoopCounter += 102;
				animCounter = 54;
				flagState += "Fast";
				FlagAnimations.Add(flagState);
				FlagAnimations.Add("FlagBoth");
			}
			else
			{
				spawnLoopCounter += 60;
				animCounter = 48;
				FlagAnimations.Add(flagState);
			}

			_penguinLineSpawner.SpawnLine(spawnLoopCounter - animCounter, pit, randStartJump, jumpCount);
			// Plays the first queued flag now; each flag's finish callback plays the next until
			// the queue is empty and the boss returns to Idle.
			VerifyNextFlagAnimation();
		}

		private void OnFinishIdle()
		{
		}

		private void VerifyNextFlagAnimation()
		{
			if (FlagAnimations.Count == 0)
			{
				ChangeState("Idle");
				return;
			}

			ChangeState(FlagAnimations.First());
			FlagAnimations.RemoveAt(0);
		}

		private void OnStartFlagLeft()
		{
			_onPillar = true;
		}
		private void UpdateFlagLeft()
		{

		}
		private void OnFinishFlagLeft()
		{
			VerifyNextFlagAnimation();
		}
		private void OnStartFlagRight()
		{
			_onPillar = true;
		}
		private void UpdateFlagRight()
		{

		}
		private void OnFinishFlagRight()
		{
			VerifyNextFlagAnimation();
		}
		private void OnStartFlagBoth()
		{
			_onPillar = true;
		}
		private void UpdateFlagBoth()
		{
		}
		private void OnFinishFlagBoth()
		{
			VerifyNextFlagAnimation();
		}
		/// <summary>
		/// Leaving the pillar fades its tint. groumpTimes sets how many Grump finishes pass before
		/// the launch: 5 at 0.75 or more, 4 at 0.5 or more, otherwise 3.
		/// </summary>
		private void OnStartGrump()
		{
			SoundManager.PlaySceneSoundFX("Puto_" + RNG.NextInt(1, 5), false);
			_onPillar = false;
			if (LifeRatio >= 0.75f)
			{
				groumpTimes = 5;
			}
			else if (LifeRatio >= 0.5f)
			{
				groumpTimes = 4;
			}
			else if (LifeRatio >= 0.3f)
			{
				groumpTimes = 3;
			}
			else
			{
				groumpTimes = 3;
			}
		}

		private void UpdateGrump()
		{
			VerifyDeath();
		}

		/// <summary>
		/// Post-decrement means that with groumpTimes 5 the launch comes on the sixth finish. The
		/// direction is a coin flip, and _timesOnLimbo is set for the slides that follow, rising
		/// from 3 to 5 as health drops.
		/// </summary>
		private void OnFinishGrump()
		{
			if (groumpTimes-- == 0)
			{
				PenguinSlideDirection = (PenguinSlideDirection) (RNG.NextBool(0.5f) ? 1 : 0);
				ChangeState("Launch" +
				            (PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? "Right" : "Left"));
				if (LifeRatio >= 0.75f)
				{
					_timesOnLimbo = 3;
				}
				else if (LifeRatio >= 0.5f)
				{
					_timesOnLimbo = 4;
				}
				else if (LifeRatio >= 0.3f)
				{
					_timesOnLimbo = 5;
				}
				else
				{
					_timesOnLimbo = 5;
				}
			}
		}

		private void OnStartJumpReady()
		{
			_onPillar = true;
		}
		private void UpdateJumpReady()
		{
		}
		private void OnFinishJumpReady()
		{
			ChangeState("JumpAir");
		}
		/// <summary>
		/// The pillar stops acting solid so the boss can fall through it after the small −3 hop;
		/// _onPillar stays true until the descent begins.
		/// </summary>
		private void OnStartJumpAir()
		{
			SoundManager.PlaySceneSoundFX("Pulo_" + RNG.NextInt(1, 3), false);
			ApplyGravity = true;
			Velocity.Y = -3f;
			_pillar.SimulateSolid = false;
			_onPillar = true;
		}
		/// <summary>
		/// Once falling, the pillar tint starts to fade; solid ground one pixel below the bottom
		/// centre switches to Grump.
		/// </summary>
		private void UpdateJumpAir()
		{
			ApplyGravity = true;
			if (Velocity.Y > 0)
			{
				_onPillar = false;
			}
			if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
			{
				ChangeState("Grump");
				SoundManager.PlaySceneSoundFX("Caindo no chao", false);
			}
			VerifyDeath();
		}
		private void OnFinishJumpAir()
		{

		}

		/// <summary>
		/// Puts the boss 100 below its starting pillar spot, motionless, on object layer 0;
		/// UpdateJumpAirUp moves it to layer 2 once it comes down.
		/// </summary>
		private void OnStartJumpAirUp()
		{

			SoundManager.PlaySceneSoundFX("Pulo_" + RNG.NextInt(1, 3), false);
			Position = _initialPos + new Vector2(0, 100);
			Velocity = Vector2.Zero;
			_timerToJump = 40;
			_onPillar = false;
			Sandbox.Self.MoveObjectToLayer(this, 0);
		}

		/// <summary>
		/// Waits for a ready spawner and no spawned minions, then counts 40 updates and leaps with
		/// Velocity.Y −9. After the leap, the first update that is not rising makes the pillar
		/// solid again and moves the boss to layer 2 once; landing with the bottom-centre probe
		/// inside the pillar returns to Idle with gravity off and a fresh wave count.
		/// </summary>
		private void UpdateJumpAirUp()
		{
			if (!_penguinLineSpawner.ReadyToSpawn)
			{
				return;
			}
			if (SpawnedPenguins.Count > 0)
			{
				return;
			}
			if (--_timerToJump == 0)
			{
				ApplyGravity = true;
				Velocity.Y = -9f;
				_pillar.SimulateSolid = false;
			}
			else if (_timerToJump < 0 && Velocity.Y >= 0)
			{
				if (!_onPillar)
				{
					_onPillar = true;
					_pillar.SimulateSolid = true;
					Sandbox.Self.MoveObjectToLayer(this, 2);
				}
				if (_pillar.collisionBounds.Contains(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
				{
					ChangeState("Idle");
					SoundManager.PlaySceneSoundFX("Caindo no chao", false);
					ApplyGravity = false;
					SetWavesCount();

				}
			}
		}

		private void OnFinishJumpAirUp()
		{

		}

		/// <summary>
		/// Small arc in the launch direction: 1.5 sideways and −2 up, after lifting the boss 2
		/// above its current height.
		/// </summary>
		private void OnStartLaunch()
		{
			SoundManager.PlaySceneSoundFX("Ataque_" + RNG.NextInt(1, 5), false);
			Velocity.X = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? 1.5f : -1.5f;
			Velocity.Y = -2f;
			Position.Y -= 2;
			_onPillar = false;
		}
		/// <summary>
		/// On ground contact the slide starts at 4.5 in the launch direction, with JumpCounts drawn
		/// from RNG.NextInt(0, 2).
		/// </summary>
		private void UpdateLaunch()
		{
			VerifyDeath();

			if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
			{

				Velocity.X = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? 4.5f : -4.5f;
				ChangeState("Slide" + (PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? "Right" : "Left"));
				JumpCounts = RNG.NextInt(0, 2);
			}
		}
		private void OnFinishLaunch()
		{

		}

		/// <summary>
		/// Moves the boss to the pit centre and takes on its slide direction and speed. A start
		/// jump is given only at elevated pits, with −5.5 when the direction equals the enum's
		/// default value and −6 otherwise.
		/// </summary>
		public void Slide(PenguinPit pit, bool jumpOnStart = false, int jumpCount = 0)
		{
			Position = pit.collisionBounds.Center.ToVector2();
			PenguinSlideDirection = pit.PenguinSlideDirection;
			ChangeState("Slide" +
			            (PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? "Right" : "Left"));
			Velocity.X = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? 4.5f : -4.5f;
			if (jumpOnStart && pit.Elevation != 0)
			{
				Velocity.Y = PenguinSlideDirection == default(PenguinSlideDirection) ? -5.5f : -6f;
			}
			JumpCounts = jumpCount;
		}

		private void OnStartSlide()
		{
			_onPillar = false;
		}

		private void UpdateSlide()
		{
			VerifyJumpOnEdge();
			VerifyDeath();
		}

		/// <summary>
		/// Probes 2 inside the leading edge and 2 below the bottom; finding no solid there while
		/// grounded means a ledge, so the boss hops with −4.5 and spends one jump.
		/// </summary>
		private void VerifyJumpOnEdge()
		{
			if (JumpCounts == 0)
			{
				return;
			}
			if (!OnGround)
			{
				return;
			}
			var castPoint =
				new Point(PenguinSlideDirection == PenguinSlideDirection.LeftToRight
					? collisionBounds.Right - 2
					: collisionBounds.Left + 2, collisionBounds.Bottom + 2);
			if (!Sandbox.Self.PointCastSolid(castPoint))
			{
				Velocity.Y = -4.5f;
				JumpCounts--;
			}
		}

		private void OnFinishSlide()
		{
		}

		public bool OnLimbo
		{
			get { return currentState.name == "Limbo"; }
		}
		/// <summary>
		/// Each call with true spends one Limbo entry: with _timesOnLimbo 3 the first three calls
		/// freeze the boss in Limbo without gravity, and the fourth sends it to JumpAirUp instead.
		/// A call with false only turns gravity back on.
		/// </summary>
		public void SetLimboState(bool limbo)
		{
			if (limbo)
			{	
				if (_timesOnLimbo-- == 0)
				{
					OutOfLimbo();
					return;
				}
				Velocity = Vector2.Zero;
				ChangeState("Limbo");
				ApplyGravity = false;
			}
			else
			{
				ApplyGravity = true;
			}
		}
		/// <summary>
		/// Uses the same shrinking delay ranges as OnStartIdle, here for the wait before leaving
		/// Limbo.
		/// </summary>
		private void OnStartLimbo()
		{
			if (LifeRatio >= 0.8f)
			{
				_limboTimerToAction = RNG.NextInt(60, 90);
			}
			else if (LifeRatio >= 0.6f)
			{
				_limboTimerToAction = RNG.NextInt(30, 60);
			}
			else if (LifeRatio >= 0.5f)
			{
				_limboTimerToAction = RNG.NextInt(20, 40);
			}
			else if (LifeRatio >= 0.4f)
			{
				_limboTimerToAction = RNG.NextInt(15, 30);
			}
			else
			{
				_limboTimerToAction = RNG.NextInt(10, 25);
			}
			_onPillar = false;
		}

		/// <summary>
		/// Repeats SpawnLine's pit and jump choice but plays no flags: the boss slides out of the
		/// pit itself and the line follows after a delay of 9. The == 0 check fires once, when the
		/// post-decremented timer reads 0.
		/// </summary>
		private void UpdateLimbo()
		{
			if (!_penguinLineSpawner.ReadyToSpawn)
			{
				return;
			}
			if (SpawnedPenguins.Count > 0)
			{
				return;
			}


			if (_limboTimerToAction-- == 0)
			{
				var pit = _penguinPits.GetRandomElement(RNG.rand);
				int jumpCount = RNG.NextInt(0, 3);
				if (pit.Elevation == 0)
				{
					jumpCount = 0;
				}

				var randStartJump = false;
				if (jumpCount == 0 && pit.Elevation != 0)
				{
					randStartJump = RNG.NextBool(0.5f);
				}
				var targetHeroChance = IsPissed ? 1f : 0.5f;
				if (RNG.NextBool(targetHeroChance))
				{
					var heroInUpperPart = _upperPart.area.Contains(_hero.Position.ToPoint());
					if (!heroInUpperPart)
					{
						jumpCount = 0;
						if (pit.Elevation != 0)
						{
							randStartJump = RNG.NextBool(0.5f);
						}
					}
					else
					{
						pit = _penguinPits.Where(p => p.Elevation > 0).GetRandomElement(RNG.rand);
						randStartJump = false;
						jumpCount = jumpCount.Clamp(1, 3);
					}
				}

				Slide(pit, randStartJump, jumpCount);
				SetLimboState(false);
				_penguinLineSpawner.SpawnLine(9, pit, randStartJump, jumpCount);
			}
		}

		private void OutOfLimbo()
		{
			ChangeState("JumpAirUp");
		}

		/// <summary>
		/// Polled by several update handlers; Hurt also switches to Morte directly when HP runs
		/// out.
		/// </summary>
		private void VerifyDeath()
		{
			if (HP <= 0)
			{
				ChangeState("Morte");
			}
		}

		/// <summary>
		/// Stops motion and the stage timer, lets the music play out from its loop end, kills every
		/// minion still listed as spawned and aborts any pending line.
		/// </summary>
		private void OnStartMorte()
		{
			ApplyGravity = false;
			Velocity = Vector2.Zero;
			StageTimeCounter.StopTime();
			bossMusic.setMode(FMOD.MODE.LOOP_OFF);
			bossMusic.setPosition(51200, FMOD.TIMEUNIT.MS);
			foreach (PenguinMinion penguin in SpawnedPenguins)
			{
				penguin.ChangeState("dead");
			}
			_penguinLineSpawner.Abort();
		}

		private void UpdateMorte()
		{
		}
		/// <summary>
		/// Runs after the death animation. It grants achievement 15, and the no-damage Steam
		/// achievement only if no hit landed on the hero. It schedules ChangeLevel after 480, sets
		/// kill so Draw stops, and flashes the screen.
		/// </summary>
		private void OnFinishMorte()
		{
			AchievementSystem.Achieve(15);
			if (CanRecieveAchievement)
			{
				SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS6");
			}

			var frame = new ActionTimer(480, ChangeLevel, false);
			kill = true;
			Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));

			// The sparkle area is the camera view moved up 300 with its height grown by 150,
			// spanning from 300 above the view's top to 150 above its bottom; each particle drifts
			// down at 0.65 to 2.
			var fieldOfEffect = Sandbox.Self.camera.GetCameraBounds();
			fieldOfEffect.Y -= 300;
			fieldOfEffect.Height += 150;
			for (int i = 0; i < 300; i++)
			{
				var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
				RNG.NextVector2(fieldOfEffect), 2, 6, LoopType.InfiniteLoop);
				particle.alpha = 2.8f;
				particle.alphaDecay = 0.01f;
				particle.velocity.Y = RNG.NextFloat(0.65f, 2f);
				Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
			}
		}

		/// <summary>
		/// Sets the Beaten switch for the current world's miniboss and the minibossKilled switch,
		/// copies the stage save into the current save and writes it, then queues world 6, stage 3,
		/// checkpoint 2. The later nextWorld assignment replaces the first one.
		/// </summary>
		private void ChangeLevel()
		{
			Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
			Save.StageSave.saveInfo.globalSwitches.SetSwitch("Miniboss" + Sandbox.Self.currentWorld + "Beaten", true);
			Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
			Save.CurrentSave = Save.StageSave;
			Save.SaveGame();

			Sandbox.Self.nextStage = 3;
			Sandbox.Self.nextWorld = 6;
			Sandbox.Self.checkPoint = 2;
			Sandbox.Self.changingStage = true;
			Sandbox.Self.drawAlpha = -6;
		}

		/// <summary>
		/// Centres the camera horizontally and eases it toward a point 40% of the way from the hero
		/// to the boss's X at the hero's height, closing 14% of the gap per call. A hero at X 100
		/// and the boss at X 300 give a target X of 180.
		/// </summary>
		private void ControlCamera()
		{
			if (!_fightStarted)
			{
				return;
			}
			Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
			Sandbox.Self.camera.OverridePosition(Vector2.Lerp(Sandbox.Self.camera.position,
				Vector2.Lerp(Sandbox.Self.hero.Position, new Vector2(Position.X, Sandbox.Self.hero.Position.Y), 0.4f),
				0.14f));
		}

		/// <summary>
		/// Plays the animation of the same name unless changeAnimation is false, which keeps the
		/// registered start and finish callbacks tied to the state.
		/// </summary>
		public override void ChangeState(string state, bool changeAnimation = true)
		{
			currentState = states[state];
			if (changeAnimation)
			{
				animation.Play(state);
			}
			stateChanged = true;
		}

		public bool IsDead()
		{
			return kill;
		}

		/// <summary>
		/// Takes the box from the animation's collision_bound rectangle and fixes its height at 44
		/// outside Slide animations; with no frame data yet, the previous bounds stay.
		/// </summary>
		public override void CalculateCollisionBounds()
		{
			animation.Position = Position;
			if (animation.FrameData == null)
			{
				return;
			}
			collisionBounds = animation.GetRectangle("collision_bound");
			if (!animation.CurrentAnimation.Name.Contains("Slide"))
			{
				collisionBounds.Height = 44;
			}
		}

		/// <summary>
		/// Advances the animator by elapsed milliseconds before the spawner, camera and hit checks,
		/// so VerifyHurtHero reads the new frame's hitbox. Below 0.26 life the windstorm switches
		/// to preset 1.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			animation.Position = Position;
			animation.Update(gameTime.ElapsedGameTime.Milliseconds);
			if (LifeRatio < 0.26f)
			{
				_windstorm.preset = 1;
			}
			_penguinLineSpawner.Update();
			ControlCamera();
			VerifyHurtHero();
			VerifyIsPissed();
			base.Update(gameTime);
		}

		/// <summary>
		/// Once angry, animations run at 1.3 speed, and this method never lowers it again.
		/// </summary>
		private void VerifyIsPissed()
		{
			if (IsPissed)
			{
				_colorizeFactor = _colorizeFactor.StepTowards(1.3f, 0.01f);
				animation.Speed = 1.3f;
			}
		}

		/// <summary>
		/// Prints the var's int, float and string values to the console if the current frame
		/// defines it.
		/// </summary>
		private void DebugAnimationVar(string varName)
		{
			if (!animation.FrameData.AnimationVars.ContainsKey(varName))
			{
				return;
			}

			System.Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}", varName,
				animation.FrameData.AnimationVars[varName].IntValue, animation.FrameData.AnimationVars[varName].FloatValue,
				animation.FrameData.AnimationVars[varName].StringValue);
		}
		/// <summary>
		/// Snaps Y to an integer while grounded. The pillar tint moves 6% of the way to its target
		/// on each draw and is applied only at 0.01 or above. The white hurt tint is added while
		/// tintTimer, set to 5 by Hurt, is positive.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch)
		{
			if (kill)
				return;

			if (OnGround)
			{
				Position.Y = (int) Position.Y;
			}
			animation.Position = (Position);
			_effectList.Clear();

			if (_onPillar)
			{
				tintLevel = MathHelper.Lerp(tintLevel, 0.15f, 0.06f);
			}
			else
			{
				tintLevel = MathHelper.Lerp(tintLevel, 0f, 0.06f);
			}

			if (tintLevel >= 0.01f)
			{
				_pillarTintColor = new Color(tintLevel, tintLevel, tintLevel);
				_pillarTintEffectColor.SetValue(_pillarTintColor.ToVector4());
				_effectList.Add(_pillarTint);
			}
			if (tintTimer > 0)
			{
				_tintEffectColor.SetValue(Color.White.ToVector4());
				_effectList.Add(ShaderManager.tintEffect);
			}

			animation.DrawShaded(_effectList, spriteBatch, Color.White);

			if (HeroGame.DrawDebug)
			{
				LineBatch.DrawLine(spriteBatch, Color.LightCyan, Position, Position + Velocity * 5);
				spriteBatch.DrawRectangle(collisionBounds, Color.Red * 0.5f);
				spriteBatch.DrawRectangle(collisionBounds, Color.LightSeaGreen * 0.8f);
				spriteBatch.DrawRectangle(new Rectangle(Position.intX(), Position.intY(), 2, 2), Color.Red * 0.8f);
			}
		}


		/// <summary>
		/// This method subtracts exactly 1 HP per accepted hit, whatever damage is passed. Hits are
		/// refused while invulTime is positive or while the frame's inInvul var is "1"; the second
		/// refusal still sets invulTime to the value passed in.
		/// </summary>
		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0)
				return false;
			if (animation.FrameData.AnimationVars.ContainsKey("inInvul") &&
			    animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
			{
				this.invulTime = invulTime;
				return false;
			}
			damage = 1;
			HP -= damage;
			if (HP <= 0)
			{
				ChangeState("Morte");
			}
			else
			{
				SoundManager.PlaySceneSoundFX("Dano_" + RNG.NextInt(1, 5), false);
			}
			this.invulTime = invulTime;
			tintTimer = 5;
			return base.Hurt(damage, invulTime);
		}


		/// <summary>
		/// Any overlap between the animation's hitbox and the hero deals 4; if Hero.Hurt reports a
		/// hit, the static no-damage flag is cleared for the rest of the fight.
		/// </summary>
		private void VerifyHurtHero()
		{
			_hurtBounds = animation.GetRectangle("hitbox");
			if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
			{
				float invulTime = 1f;
				var hitHero = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, invulTime, "");
				if (hitHero)
				{
					CanRecieveAchievement = false;
				}
				return;
			}
		}

		public override string CalculateDrops()
		{
			return "NoDrop";
		}

		public Texture2D LoadHealthBarTexture()
		{
			return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_boss_pinguim", Loader.ContentGroup.LEVEL);
		}

		/// <summary>
		/// Same value as LifeRatio, exposed for the health bar interface.
		/// </summary>
		public float GetHealthRatio()
		{
			return HP / MAXHP;
		}
	}
}

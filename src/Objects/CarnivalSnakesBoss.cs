/*
 * Runs a two-snake boss fight from one collision-free object. Trigger starts the battle: it kills
 * every Snake, starts the looping theme and triggers the wall. After that, Update counts frames to
 * play announcer phrases, reveal each snake and add the health bar. The king and queen each get
 * half of the shared HP, and they report their deaths through KillKingCobra and KillQueenSnake.
 * Once both are dead, EndBattle lets the music finish, and a second frame counter plays a closing
 * phrase, shows a thanks image, saves and changes stage. PlayPullerPhrase limits voice lines with
 * a timer, a coin flip and a list of names already played.
 */
using System.Collections.Generic;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.src;
using MelneTia.src.Engine;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class CarnivalSnakesBoss : Object2D, IHealthBar
    {
      #region //FIELDS
      private float LifeRatio
      {
        get { return (float)_HP / (float)_maxHP; }
      }

      /// <summary>
      /// Total HP shared by both snakes; Hurt lowers it, but it does not decide when the fight
      /// ends.
      /// </summary>
      private int _HP = 600;
      private int _maxHP = 600;
      private BossHealthBar _bossHealthBar;
      /// <summary>
      /// IsDead returns this flag, so the health bar reports death only once both snakes are
      /// killed, whatever _HP holds.
      /// </summary>
      private bool _fightEnded;

      public FMOD.Channel bossMusic;

      //INIMIGOS A SEREM ZERADOS
      private SnakeBoss _carnivalQueenSnake;//Cobra rainha
      private ReiCobraBoss _carnivalKingSnake;// Cobra rei
      private bool _kingSnakeDead = false;
      private bool _queenSnakeDead = false;

      private bool activated = false;
      private bool battleStarted = false;
      private int startBattleCounter = 0;
      private bool battleEnded = false;
      private int endBattleCounter = 0;

      /// <summary>
      /// Updates since the last phrase played; Update adds one each frame, and it is reset when a
      /// phrase plays and when the queen is revealed.
      /// </summary>
      private int pullerCounter = 0;
      private List<string> pulledPhrases;
      private int TimeBetweenPhrases = 540;

      private Object2D thanksMessage;
      private bool showingMessage = false;
      #endregion

      #region //INIT
      public CarnivalSnakesBoss() : base(null)
      {
        ignoresCollision = true;

        // Every phrase file comes from this language-dependent folder except SnakeQueenEnd, which
        // uses a fixed file.
        var path = LanguageManager.GetCurrentLanguage() == "Portugues" ? "Content/Music/11/Act4/Melodies/" : "Content/Music/11/Act4/MelodiesEN/";

        SoundManager.CreateSound("bossTheme", path + "Enredo.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);

        pulledPhrases = new List<string>();

        // These names must match what PlayPullerPhrase builds: a base name plus a random digit
        // when options > 1, e.g. "SnakeQueenUnderground" with options 2 gives
        // SnakeQueenUnderground0 or SnakeQueenUnderground1.
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenStart", path + "P001.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeKingStart", path + "P003.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenUnderground0", path + "P006.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenUnderground1", path + "P009.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenTail", path + "P010.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireball0", path + "P014.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireball1", path + "P007.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireball2", path + "P004.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireball3", path + "P005.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireballUp0", path + "P002.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenFireballUp1", path + "P013.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenPissed", path + "P008.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeQueenEnd", "Content/Music/10/Act2/MelodiesEN/nada.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeKingAttack0", path + "P011.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("SnakeKingAttack1", path + "P012.ogg");
        Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("sambaending", path + "Vozf.ogg");

        ChannelGroupManager.MusicVoices.setVolume(0.7f);

        thanksMessage = new Object2D(Loader.LoadLanguageDependentTexture("Objects/thanks", Loader.ContentGroup.LEVEL));
      }

      private void InitHUD()
      {
        _bossHealthBar = new BossHealthBar(this);
        _bossHealthBar.Offset.X = -15;
        _bossHealthBar.Offset2 = 15;

        Sandbox.Self.hud.hudParts.Add(_bossHealthBar);
      }

      private void InitMusic()
      {
        // Loops the theme between 31516 ms and 89328 ms; EndBattle later jumps to 89328 with
        // looping off so the track plays its tail once.
        SoundManager.soundList["bossTheme"].setLoopPoints(31516, FMOD.TIMEUNIT.MS, 89328, FMOD.TIMEUNIT.MS);
        bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
        bossMusic.setVolume(0.6f);
      }

      public override void Initialize()
      {
        // Takes the first boss of each type in the scene, so both must exist before Initialize;
        // each then gets 600 / 2 = 300 HP.
        _carnivalKingSnake = Sandbox.Self.GetObjects<ReiCobraBoss>() [0];
        _carnivalQueenSnake = Sandbox.Self.GetObjects<SnakeBoss>() [0];
        _carnivalKingSnake.SetHP(_maxHP/2);
        _carnivalQueenSnake.SetHP(_maxHP/2);
        base.Initialize();
      }
      #endregion

      #region //POWERS
      /// <summary>
      /// Nothing stops _HP going below zero here; the fight ends only through the two Kill methods.
      /// </summary>
      public void Hurt(int damage)
      {
        _HP -= damage;
      }

      public void KillKingCobra()
      {
        // Whichever snake dies second ends the fight.
        _kingSnakeDead = true;
        if (_queenSnakeDead == true)
        {
          _fightEnded = true;
          EndBattle();
        }
       }

      public void KillQueenSnake()
      {
        _queenSnakeDead = true;
        if (_kingSnakeDead == true)
        {
          _fightEnded = true;
          EndBattle();
        }
        else
        {_carnivalKingSnake.UnlockFreeMovement();}
      }

      public void ChangeSides()
      {
        // Not forced, so this phrase still passes the timer and coin-flip checks in
        // PlayPullerPhrase.
        PlayPullerPhrase("SnakeQueenUnderground", 2);

        if(!_kingSnakeDead)
          _carnivalKingSnake.ChangeSpawnSide();
      }

      private void StartBattle()
      {
        // Clears the ordinary snakes before the bosses appear; activated is set here so that
        // Trigger cannot start the battle twice.
        DestroySnakes();
        activated = true;
        InitMusic();
        battleStarted = true;
        Sandbox.Self.GetObjectByName<Object2D>("Wall2").Trigger();
      }

      private void EndBattle()
      {
        bossMusic.setMode(FMOD.MODE.LOOP_OFF);
        bossMusic.setPosition(89328, FMOD.TIMEUNIT.MS);
        battleEnded = true;
        // The closing phrase plays only if more than 540 updates have passed since the last one;
        // force then skips the coin flip.
        if (pullerCounter > TimeBetweenPhrases)
          PlayPullerPhrase("SnakeQueenEnd", 1, true);
      }

      private void DestroySnakes()
      {
        List<Snake> snakes = Sandbox.Self.GetObjects<Snake>();
        for (int i = 0; i < snakes.Count; i++)
        {
          snakes[i].Kill();
        }
      }
      #endregion

      #region //UPDATE
      public override void Update(GameTime gameTime)
      {
        pullerCounter++;
        System.Console.WriteLine(_HP);
        // Start timeline in updates: 150 queen intro, 1200 queen reveal, 1500 king intro, 1700
        // king reveal, 1900 health bar. The checks test equality, so each step fires once as the
        // counter keeps rising.
        if (battleStarted)
        {
          startBattleCounter++;
          if (startBattleCounter == 150)
            PlayPullerPhrase("SnakeQueenStart", 1, true);
          else if (startBattleCounter == 1200)
          {
            _carnivalQueenSnake.ShowCarnivalCobra();
            // Resetting here keeps unforced phrases silent for 540 updates after the queen
            // appears.
            pullerCounter = 0;
          }
          else if (startBattleCounter == 1500)
            PlayPullerPhrase("SnakeKingStart", 1, true);
          else if (startBattleCounter == 1700)
          {
            _carnivalKingSnake.ShowCarnivalCobra();
          }
          else if (startBattleCounter == 1900)
          {
            InitHUD();
          }
        }
        // End timeline: 500 closing song phrase, 1200 thanks image, 1400 save and leave.
        if (battleEnded)
        {
          endBattleCounter++;
          if (endBattleCounter == 500)
            PlayPullerPhrase("sambaending", 1, true);
          else if (endBattleCounter == 1200)
          {
            showingMessage = true;
          }
          else if (endBattleCounter == 1400)
          {
            // Falls back to the current save when no stage save exists, so the switch below always
            // has a save to write into.
            if (Save.StageSave == null)
            {
              Save.StageSave = Save.CurrentSave;
            }

            // Builds the switch name from the world number, e.g. world 3 gives "world3Beaten".
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();


            StageTimeCounter.StopTime();

            // The first clear, with thanksForPlaying unset, goes to world -6; later clears go to
            // world 0. Both use stage 1 and checkpoint 4.
            if (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("thanksForPlaying"))
            {
              Sandbox.Self.nextStage = 1;
              Sandbox.Self.nextWorld = -6;
              Sandbox.Self.checkPoint = 4;
              Sandbox.Self.changingStage = true;
              Sandbox.Self.drawAlpha = -6;
            }
            else
            {
              Sandbox.Self.nextStage = 1;
              Sandbox.Self.nextWorld = 0;
              Sandbox.Self.checkPoint = 4;
              Sandbox.Self.changingStage = true;
              Sandbox.Self.drawAlpha = -6;
            }
          }
        }
        base.Update(gameTime);
      }

      public override void Draw(SpriteBatch spriteBatch)
      {
        // The thanks image is drawn before the base object, so it sits underneath it.
        if (showingMessage)
          thanksMessage.Draw(spriteBatch);
        base.Draw(spriteBatch);
      }
      #endregion

      #region //TRIGGER
      public override void Trigger()
      {
        if (activated) return;
        StartBattle();
        base.Trigger();
      }
      #endregion

      #region //EXTRA
      public void PlayPullerPhrase(string phrase, int options = 1, bool forcePlay = false)
      {
        string toPlay;
        // The coin is flipped on every call, even a forced one that ignores it.
        int chance = RNG.NextInt(0, 2);
        // An unforced call gives up if the last phrase was under 540 updates ago or the coin lands
        // on 0; a forced call skips both checks.
        if ((pullerCounter < TimeBetweenPhrases && !forcePlay) || (chance == 0 && !forcePlay))
          return;

        if (options > 1)
          toPlay = phrase + RNG.NextInt(0, options);
        else
          toPlay = phrase;

        // Each phrase name plays at most once per fight; a repeat returns without resetting the
        // timer.
        for (int i = 0; i < pulledPhrases.Count; i++)
        {
          if (pulledPhrases[i] == toPlay)
            return;
        }

        // Only a phrase that actually plays resets the timer and is added to the list.
        pullerCounter = 0;
        System.Console.WriteLine("PUXOU - " + toPlay);
        pulledPhrases.Add(toPlay);
        Engine.Music.DisconectedMelodyEventManager.PlayDisconectedEvent(toPlay, ChannelGroupManager.MusicVoices);
      }
      #endregion

      #region //INTERFACE
      public Texture2D LoadHealthBarTexture()
      {return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_casal", Loader.ContentGroup.LEVEL);}

      public float GetHealthRatio()
      {return (float)_HP / (float)_maxHP;}

      public bool IsDead()
      {return _fightEnded;}
      #endregion
    }
}

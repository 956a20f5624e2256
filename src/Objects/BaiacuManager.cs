/*
 * Runs a two-part fish boss fight and a delayed laser explosion. LaserBoom waits out a countdown
 * and then plays a one-shot animation. It hurts the hero only while that animation shows frame 2.
 * BaiacuManager keeps one HP pool shared by both fish bosses and tells each boss when it may
 * deflate or split. When HP runs out it chains two ActionTimers: one to EndFight (achievement,
 * sparkles, water halt) and one to ChangeLevel (save, then load the next stage).
 */
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using System.Linq;

namespace MelneTia.Objects
{
    class LaserBoom : AnimatedObject
    {
        /// <summary>
        /// Updates left before the explosion animates; the sound plays when it reaches 1, so a
        /// starting delay of 0 or 1 never plays it.
        /// </summary>
        private int delay;
        public LaserBoom(int delay, Vector2 pos)
            : base(Loader.LoadTexture("Enemies/bossAlien/laser_boom", Loader.ContentGroup.LEVEL))
        {
            // Frames are 88x85 and the animation plays once, then sets kill to remove the object.
            animation.AddAnimationC("boom", 88, 85, 7, RNG.NextInt(3, 7), Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => kill = true);
            animation.SetAnimation("boom", false);
            Position = pos;
            this.delay = delay;
            collidesWithSolid = false;
            isSolid = false;
            this.ignoresCollision = true;

            SoundManager.CreateSound("lsr_boom", "Content/Enemies/bossAlien/Alien explosao.ogg", MODE.LOOP_OFF | MODE._2D);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // While counting down, the method returns early, so the animation does not advance and
            // the hero cannot be hit.
            if (delay > 0)
            {
                delay--;
                if (delay == 1)
                {
                    SoundManager.PlaySceneSoundFX("lsr_boom").setVolume(0.75f);
                }
                return;
            }

            // Bounds are rebuilt before base.Update advances the animation, so the check uses the
            // frame shown since the last update.
            CalculateCollisionBounds();
            if (Sandbox.Self.hero.collisionBounds.Intersects(collisionBounds))
            {
                Sandbox.Self.hero.Hurt(3, collisionBounds, true, false);
            }

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            if (delay > 0 || this.animation.currentFrame != 2)
            {
                this.ignoresCollision = true;
                collisionBounds = Rectangle.Empty;
                return;
            }
            // Hitbox is 76 wide, centred on Position.X and hanging 43 down from Position.Y, e.g.
            // position (200,100) gives x 162..238, y 100..143.
            collisionBounds = new Rectangle(Position.intX() - 38, Position.intY(), 76, 43);
        }

        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.CornflowerBlue);
            }
        }
    }

    class BaiacuManager : Object2D, IHealthBar
    {
        public static bool CanRecieveAchievement;
        /// <summary>
        /// Ratios of current HP to max HP: below these the fight changes phase.
        /// </summary>
        const float DUPLICATE_RATIO = 0.75f, ONE_BOUNCING_RATIO = 0.5f, TWO_BOUNCING_RATIO = 0.25f;
        /// <summary>
        /// HP starts at 49 of 50, so the ratio begins at 0.98.
        /// </summary>
        int _maxHP = 50, _HP = 49;
        private BaiacuBoss _baiazul, _baiacool;
        private MovableWaterArea _movableWater;
        public Channel bossMusic;

        private BossHealthBar _bossHealthBar;

        private float LifeRatio
        {
            get {return _HP / (float)_maxHP;}
        }

        /// <summary>
        /// _earlyFightEnded stops the death sequence from running twice; _fightEnded turns true
        /// only in EndFight and is what IsDead reports.
        /// </summary>
        private bool _fightEnded, _earlyFightEnded;

        public BaiacuManager() : base(null)
        {
            ignoresCollision = true;

            _bossHealthBar = new BossHealthBar(this);
            Sandbox.Self.hud.hudParts.Add(_bossHealthBar);

            SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", MODE.LOOP_NORMAL | MODE._2D);

            CanRecieveAchievement = true;
        }

        public void InitMusic()
        {
            // Music loops between 12.8 s and 51.2 s; Damage later jumps past 51.2 s with looping
            // off to play the ending.
            SoundManager.soundList["bossTheme"].setLoopPoints(12800, TIMEUNIT.MS, 51200, TIMEUNIT.MS);
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            this.bossMusic.setVolume(0.6f);
        }

        public override void Initialize()
        {
            var baiacu = Sandbox.Self.GetObjects<BaiacuBoss>();
            // First throws if no boss named Baiazul or no MovableWaterArea is in the scene, so
            // both must be present before Initialize.
            _baiazul = baiacu.Where(cm => cm.name == "Baiazul").First();
            _movableWater = Sandbox.Self.GetObjects<MovableWaterArea>().First();

            InitMusic();
            base.Initialize();
        }

        public void Damage()
        {
            _HP--;

            if (_baiacool != null)
            {
                // Both bosses flash on every hit because they share this HP pool.
                _baiacool.tintTimer = 4;
            }
            _baiazul.tintTimer = 4;

            if (_HP <= 0 && !_earlyFightEnded)
            {
                _earlyFightEnded = true;
                _baiacool.ChangeState("Morte", true);
                _baiazul.ChangeState("Morte", true);
                StageTimeCounter.StopTime();
                bossMusic.setMode(MODE.LOOP_OFF);
                bossMusic.setPosition(51200, TIMEUNIT.MS);
                // EndFight runs after this 390-count timer, giving the death animations and music
                // tail time to play.
                var args = new Core.Utils.ActionTimer(390, EndFight);
            }
        }

        private void EndFight()
        {
            if (CanRecieveAchievement)
                SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS3"); 
            _movableWater.HaltWater = true;
            _fightEnded = true;
            var args = new Core.Utils.ActionTimer(300, this.ChangeLevel);

            kill = true;
            Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));
            var bounds = Sandbox.Self.camera.GetCameraBounds();
            // Moves the top up 300 and ends the bottom 150 above the old bottom, e.g. a camera at
            // Y 0 with height 720 gives Y -300, height 870. Sparkles spawn above the view and fall
            // in.
            bounds.Y -= 300;
            bounds.Height += 150;
            for (int i = 0; i < 300; i++)
            {
                var particle = new Engine.Core.Particles.AnimatedParticle(
                    Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1,4), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds), 
                    2, 6, Core.Animation.LoopType.InfiniteLoop);
                // Starting alpha 2.8 losing 0.01 per decay step takes 280 steps to reach zero.
                particle.alpha = 2.8f;
                particle.alphaDecay = 0.01f;
                particle.velocity.Y = RNG.NextFloat(0.65f, 2f);

                Sandbox.Self.particleLayers[RNG.NextInt(0,4)].AddSimpleParticle(particle);
            }
        }

        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            // The switch name holds the current world number, e.g. world 2 gives
            // "Miniboss2Beaten".
            Save.StageSave.saveInfo.globalSwitches.SetSwitch(string.Format("Miniboss{0}Beaten", Sandbox.Self.currentWorld), true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();

            Sandbox.Self.StageEnded = true;
            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 3;
            Sandbox.Self.checkPoint = 5;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6f;
        }

        public bool BaiacuCanDeflate(BaiacuBoss baiacuBoss)
        {
            // Above half HP, deflating is always allowed. From 25% to 50%, e.g. HP 20 (0.4), it is
            // allowed only if the other fish exists and is inflated. At 25% or less it is never
            // allowed.
            if (LifeRatio > ONE_BOUNCING_RATIO)
                return true;
            else if (LifeRatio > TWO_BOUNCING_RATIO)
            {
                var otherBaiacu = GetOtherBaiacu(baiacuBoss);
                return otherBaiacu != null && otherBaiacu.Inflated;
            }

            return false;
        }

        public BaiacuBoss GetOtherBaiacu(BaiacuBoss baiacuBoss)
        {
            // Any boss other than _baiacool gets _baiacool back, which is null before the split.
            if (baiacuBoss == _baiacool)
                return _baiazul;
            return _baiacool;
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D LoadHealthBarTexture() 
        { 
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_boss_baia", Loader.ContentGroup.LEVEL);
        }

        public float GetHealthRatio() { return _HP / (float)_maxHP; }

        public bool IsDead() { return _fightEnded; }

        /// <summary>
        /// True once HP drops to 37 or less (37/50 = 0.74), and only while no second fish exists.
        /// </summary>
        public bool CanDuplicate() { return _baiacool == null && GetHealthRatio() <= DUPLICATE_RATIO; }

        public void SetBaiacool(BaiacuBoss baiacool)
        {
            _baiacool = baiacool;
            // Links each boss to the other so they can work together.
            _baiacool._otherBoss = _baiazul;
            _baiazul._otherBoss = _baiacool;
        }
    }
}

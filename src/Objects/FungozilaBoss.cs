/*
 * A boss driven by a Spriter skeleton animation and loaded from an scml file, whose textures and
 * sounds are registered by hand. Its states cycle Buried → Rise → Idle → Sheen → Spread → Hide →
 * Buried, and most transitions happen in animation finish callbacks, because ChangeState plays the
 * animation named after the state. Spread spawns Coguminion enemies and tracks them, and Buried
 * ends only after all of them are killed. Damage comes from hero sword bounds hitting the
 * animation's "hitbox" rectangle. At half HP the boss turns red, runs faster, idles for less time
 * and emits poison clouds while buried. Death plays the track's ending, grants achievements and
 * schedules the level change.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMOD;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;
using MelneTia.Core;
using MelneTia.Core.Utils;

using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Loader = MelneTia.Loader;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using Math = System.Math;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;

#endregion

namespace MelneTia.Objects
{
    internal class FungozilaBoss : Enemy, IHealthBar
    {
        #region Static Fields

        /// <summary>
        /// Set true in the constructor, cleared whenever the boss or a Coguminion damages the hero,
        /// and checked in OnFinishDeath.
        /// </summary>
        public static bool CanRecieveAchievement;
        /// <summary>
        /// Idle length in frames before Sheen starts.
        /// </summary>
        private const int IdleDuratio = 80;
        #endregion

        #region Fields

        private ShadedMonoGameAnimator animation;
        private Rectangle _hurtBounds;

        private readonly List<Effect> _effectList = new List<Effect>();
        private EffectParameter _tintEffectColor;

        private BossHealthBar _bossHealthBar;

        private Hero _hero;
        private List<Rectangle> _poisonAreas;
        private Effect _redSkin;
        private readonly EffectParameter _effectFactor;
        private readonly EffectParameter _effectAddedBrightness;
        private float _colorizeFactor;
        /// <summary>
        /// Set by OnFinishHurt so that returning from Hurt to Idle keeps the remaining idle
        /// countdown instead of restarting it.
        /// </summary>
        private bool _ignoreIdleStart;
        private int _endBuriedCounter;
        /// <summary>
        /// Coguminions spawned by Spread; VerifyBuriedEnd prunes killed ones and waits for the list
        /// to empty.
        /// </summary>
        private List<Enemy> _coguminions = new List<Enemy>();
        private int _endIdleCounter;
        private int _numberOfConguminions;
        public Channel bossMusic;
        /// <summary>
        /// HP starts at 97 against this maximum of 100, so the health bar ratio starts at 0.97.
        /// </summary>
        public float MAXHP;

        #endregion

        #region Constructors

        public FungozilaBoss()
            : base(null, null)
        {
            #region Ignore

            StreamReader reader = new StreamReader("Content/Enemies/DLC_MINIBOSS/fungozilla/fungozilla.scml");
            Spriter spriter = SpriterReader.Default.Read(reader.ReadToEnd());

            DefaultProviderFactory<ISprite, string> providerFactory =
                new DefaultProviderFactory<ISprite, string>(new Config());

            // Textures and sounds must be registered in the provider factory before the animator
            // is built from it.
            RegisterTextures(spriter, "Enemies/DLC_MINIBOSS/fungozilla", providerFactory);
            this.animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory, null);
            this.animation.Position = this.Position;
            this.animation.DrawOffset.Y = 1;
            this.ApplyGravity = false;

            #endregion

            #region Color Filters

            _redSkin = Loader.Load<Effect>(@"Shaders/Gorillize", Loader.ContentGroup.LEVEL);
            _redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());

            // Shader parameters are set once here; Draw only updates the factor and brightness.
            _redSkin.Parameters["colors"].SetValue(InitializeColors());

            _effectFactor = _redSkin.Parameters["factor"];
            _effectAddedBrightness = _redSkin.Parameters["addedBrightness"];

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            #endregion

            #region States

            AddState("Idle", UpdateIdle);
            AddState("Buried", UpdateBuried);
            AddState("Spread", UpdateSpread);
            AddState("Sheen", UpdateSheen);
            AddState("Hide", UpdateHide);
            AddState("Death", UpdateDeath);
            // Hurt shares UpdateIdle, so the idle countdown keeps running while the hurt animation
            // plays.
            AddState("Hurt", UpdateIdle);
            AddState("Rise", UpdateRise);

            // Callbacks are keyed by animation name, which matches the state name because
            // ChangeState plays an animation of the same name.
            animation.AddStartCallback("Idle", OnStartIdle);
            animation.AddStartCallback("Buried", OnStartBuried);
            animation.AddStartCallback("Spread", OnStartSpread);
            animation.AddStartCallback("Sheen", OnStartSheen);
            animation.AddStartCallback("Hide", OnStartHide);
            animation.AddStartCallback("Death", OnStartDeath);
            animation.AddStartCallback("Hurt", OnStartHurt);
            animation.AddStartCallback("Rise", OnStartRise);

            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("Spread", OnFinishSpread);
            animation.AddFinishCallback("Sheen", OnFinishSheen);
            animation.AddFinishCallback("Hide", OnFinishHide);
            animation.AddFinishCallback("Death", OnFinishDeath);
            animation.AddFinishCallback("Hurt", OnFinishHurt);
            animation.AddFinishCallback("Rise", OnFinishRise);

            this.collidesWithSolid = false;
            this.ignoresSemiSolid = true;
            this.ApplyGravity = false;
            this.isSolid = false;
            // The boss begins buried; it cannot rise until VerifyBuriedEnd's countdown runs out.
            ChangeState("Buried", true);
            #endregion

            #region BossAtributes

            HP = 97;
            MAXHP = 100;
            CanRecieveAchievement = true;
            _bossHealthBar = new BossHealthBar(this);

            Sandbox.Self.hud.hudParts.Add(_bossHealthBar);
             
            #endregion
            
            #region Music
            SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", MODE.LOOP_NORMAL | MODE._2D);
            #endregion


         
        }

        #endregion

        #region Public Methods and Operators

        public override void Initialize()
        {
            // Collects the rectangles of every marker named PoisonArea; UpdateBuried draws from
            // the first two of them.
            this._hero = Sandbox.Self.hero;

            var markers = Sandbox.Self.GetObjects<CustomMarker>();
            this._poisonAreas = markers.Where(cm => cm.name == "PoisonArea").Select(pa => pa.area).ToList();
            InitMusic();
            base.Initialize();
        }

        /// <summary>
        /// Six colours given as 0–255 RGBA and divided by 255 into the 0–1 range the shader takes;
        /// the last three repeat the first three.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            var colors = new Vector4[6];
            colors[0] = new Vector4(115, 189, 94, 255) / 255;
            colors[1] = new Vector4(60, 136, 70, 255) / 255;
            colors[2] = new Vector4(19, 100, 80, 255) / 255;
            colors[3] = new Vector4(115, 189, 94, 255) / 255;
            colors[4] = new Vector4(60, 136, 70, 255) / 255;
            colors[5] = new Vector4(19, 100, 80, 255) / 255;

            return colors;
        }
        public void InitMusic()
        {
            // The music loops between 12.8 s and 51.2 s; OnStartDeath later turns looping off and
            // jumps to 51.2 s to play what follows the loop.
            SoundManager.soundList["bossTheme"].setLoopPoints( 12800, FMOD.TIMEUNIT.MS, 51200, FMOD.TIMEUNIT.MS);
            bossMusic = SoundManager.PlaySound("bossTheme",false,ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(0.6f);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sound entries are created from a .wav under Content/ and registered by file name; every
        /// other entry is loaded as a texture and registered only if loading returned one.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName,
            DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        string path = "Content/" + FormatPath(folder, file, spriterName)+".wav";
                        Sound sound = SoundManager.CreateSound(file.Name, path, MODE.LOOP_OFF | MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                    }
                    else
                    {
                        string path = FormatPath(folder, file, spriterName);
                        Texture2D texture = null;

                        texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);

                        if (texture != null)
                        {
                            TextureSprite sprite = new TextureSprite(texture);
                            providerFactory.SetSprite(spriter, folder, file, sprite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For example, spriterName "a/b", folder "arm" and file "hand.png" give "a/b/arm/hand"; an
        /// empty folder name gives "a/b/hand".
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(file.Name);
            if (string.IsNullOrEmpty(folder.Name))
            {
                return string.Format("{0}/{1}", spriterName, fileNameWithoutExt);
            }

            return string.Format("{0}/{1}/{2}", spriterName, folder.Name, fileNameWithoutExt);
        }
        private void OnStartIdle()
        {
            if (_ignoreIdleStart)
            {
                _ignoreIdleStart = false;
                return;
            }
            _endIdleCounter = IdleDuratio;
            // When pissed, 80 frames become (int)(80 / 1.3) = 61.
            if (IsPissed) _endIdleCounter = (int)(_endIdleCounter / 1.3f);
        }

        private void UpdateIdle()
        {
            // Sheen's finish callback leads into Spread.
            if (--_endIdleCounter <= 0)
            {
                ChangeState("Sheen", true);
            }
        }

        private void OnFinishIdle()
        {
        }

        private void OnStartBuried()
        {
            // Counted down by VerifyBuriedEnd only after every spawned Coguminion is gone.
            _endBuriedCounter = IsPissed ? 60 : 60;
        }

        private void UpdateBuried()
        {
            VerifyBuriedEnd();
            if (IsPissed)
            {
                // Picks one of the first two poison areas at even odds and spawns a slow, fading
                // cloud at a random point in it, once per frame; this needs at least two
                // PoisonArea markers.
                Vector2 pos = RNG.NextVector2(RNG.NextBool(.5f) ? _poisonAreas[0] : _poisonAreas[1]);
                PoisonCloud cloud = new PoisonCloud(pos);
                cloud.scale = .45f;
                cloud.scaleVariation = .0015f;
                cloud.rotation = MathHelper.ToRadians(.25f);
                cloud.alphaDecay = -.006f;
                cloud.velocity = new Vector2(RNG.NextFloat(-.05f, .05f), RNG.NextFloat(-.025f, .08f));
                Sandbox.Self.particleLayers[3].AddSimpleParticle(cloud);
            }
        }

        private void ColideWithObjectOnBuried(Object2D otherObject)
        {
            // Anything that is not a DynamicObject is ignored. A Coguminion is put back into jump,
            // and the hero regains air dash and double jump. Either is then launched upward at -7
            // to -9.3 while the boss plays its large squash.
            DynamicObject dynObj = otherObject as DynamicObject;
            if (dynObj == null) return;
            if (otherObject is Coguminion)
            {
                (otherObject as Coguminion).Bounce();
            }
            else if (otherObject is Hero)
            {
                (otherObject as Hero).CanAirDash = true;
                (otherObject as Hero).canDoubleJump = true;
            }
            dynObj.Velocity.Y = RNG.NextFloat(-9.3f, -7f);
            BounceAnimation();
        }
        private void VerifyBuriedEnd()
        {
            // Killed Coguminions are dropped from the list here.
            for (int i = 0; i < _coguminions.Count; i++)
            {
                Enemy coguminion = _coguminions[i];
                if (coguminion.kill)
                    _coguminions.Remove(coguminion);
            }
            if (_coguminions.Count == 0)
            {
                // Pre-decrement from 60 rises on the 61st frame after the list is empty.
                if (--_endBuriedCounter < 0)
                {
                    ChangeState("Rise", true);
                }
            }
        }

        private void OnStartSpread()
        {
            // The count starts at 3 and gains one for each threshold passed: ratio 0.97 gives 3,
            // 0.4 gives 5, and 0.1 gives 7.
            float healthRatio = GetHealthRatio();
            _numberOfConguminions = 3;
            if (healthRatio < 0.75f)
                _numberOfConguminions++; if (healthRatio < 0.5f)
                _numberOfConguminions++; if (healthRatio < 0.3f)
                _numberOfConguminions++; if (healthRatio < 0.2f)
                _numberOfConguminions++;
        }

        private void UpdateSpread()
        {
        }

        /// <summary>
        /// Spawns one Coguminion per call, 120 pixels above and up to 80 to either side, with a
        /// random upward launch. The boss moves on to Hide only once the count reaches zero.
        /// </summary>
        private void OnFinishSpread()
        {
            _numberOfConguminions--;
            Vector2 velocity = new Vector2(RNG.NextFloat(-1.8f, 1.8f), RNG.NextFloat(-9, -7f));
            Coguminion cogu = new Coguminion(velocity);
            cogu.Position = Position + new Vector2(RNG.NextFloat(-80, 80), -120);
            _coguminions.Add(cogu);
            Sandbox.Self.AddObject(cogu);
            if (_numberOfConguminions <= 0)
            {
                ChangeState("Hide", true);
            }
        }

        private void OnStartSheen()
        {
         
        }

        private void UpdateSheen()
        {
        }
        private void OnFinishSheen()
        {
            ChangeState("Spread", true);
        }

        private void OnStartHide()
        {
        }

        private void UpdateHide()
        {
        }

        private void OnFinishHide()
        {
            // crossbowLock is off while buried and set again in OnFinishRise.
            crossbowLock = false;
            ChangeState("Buried", true);
        }
        private void OnStartDeath()
        {
            bossMusic.setMode(MODE.LOOP_OFF);
            bossMusic.setPosition(51200, FMOD.TIMEUNIT.MS);
            // Stops the stage timer as soon as the death animation starts.
            StageTimeCounter.StopTime();
        }

        private void UpdateDeath()
        {
        }

        private void OnFinishDeath()
        {
            AchievementSystem.Achieve(11);
            // The Steam achievement is granted only if no contact damaged the hero during the
            // fight.
            if (CanRecieveAchievement)
            {
                SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS2");
            }
            // ChangeLevel runs through an ActionTimer set to 480.
            ActionTimer at = new ActionTimer(480,ChangeLevel);
            kill = true;
            Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f)); 
            // The camera rectangle is shifted up 300 and made 150 taller, so the 300 falling
            // sparkles can start above the view.
            Rectangle cam = Sandbox.Self.camera.GetCameraBounds();
            cam.Y -= 300;
            cam.Height += 150;
            for (int i = 0; i < 300; i++)
            {
                
                AnimatedParticle swirl = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1,4),Loader.ContentGroup.LEVEL), RNG.NextVector2(cam), 2, 6, Animation.LoopType.InfiniteLoop);
                swirl.alpha = 2.8f;
                swirl.alphaDecay = 0.01f;
                swirl.velocity.Y = RNG.NextFloat(0.65f, 2f);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(swirl);
            }
        }

        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            // Marks this world's miniboss as beaten and saves before the stage change fields are
            // set.
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("Miniboss" + Sandbox.Self.currentWorld + "Beaten", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.StageEnded = true;
            // The next stage is world 2, stage 3, at checkpoint 3.
            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 2;
            Sandbox.Self.checkPoint = 3;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6f;
        }

        private void OnStartHurt()
        {
        }

        private void OnFinishHurt()
        {
            this._ignoreIdleStart = true;
            ChangeState("Idle", true);
        }

        private void OnStartRise()
        {
        }

        private void UpdateRise()
        {
        }

        private void OnFinishRise()
        {
            // crossbowLock is true from the end of Rise until the end of Hide.
            crossbowLock = true;

            ChangeState("Idle", true);
        }
        #endregion
        #region Implementation of IHealthBar

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture(
                "Hud/HealthBar/HP_boss_fungozilla", Loader.ContentGroup.LEVEL);
        }

        public float GetHealthRatio()
        {
            // HP over MAXHP: 97 / 100 gives 0.97.
            return (float)this.HP / this.MAXHP;
        }

        #endregion


        public bool flipHorizontal
        {
            // Both flags read and write the sign of animation.Scale; UpdateBounce rewrites Scale
            // on every Update.
            get { return animation.Scale.X == -1; }
            set { animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y); }
        }
        public bool flipVertical
        {
            get { return animation.Scale.Y == -1; }
            set { animation.Scale = new Vector2(animation.Scale.X, value ? -1 : 1); }
        }

        public bool IsPissed
        {
            get
            {
                // With MAXHP 100 this is true at HP 50 or below, which takes 47 one-point hits
                // from the starting 97.
                return HP <= MAXHP / 2;
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            switch (currentState.name)
            {
                case "Buried":
                    ColideWithObjectOnBuried(otherObject);
                    break;
                case "Hide":
                    // The boss knocks objects away only while it is underground: Buried always,
                    // Hide after 1600 of animation time, and Rise before 400. Animation time is
                    // advanced by elapsed milliseconds in Update.
                    if (animation.Time > 1600) ColideWithObjectOnBuried(otherObject);
                    break;
                case "Rise":
                    if (animation.Time < 400) ColideWithObjectOnBuried(otherObject);
                    break;
            }
            base.OnCollide(otherObject);
        }

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // This throws if the name was never registered through AddState. Playing the animation
            // of the same name is what fires the matching start and finish callbacks.
            currentState = states[state];
            if (changeAnimation)
                animation.Play(state);
            stateChanged = true;
        }

        public bool IsDead()
        {
            return kill;
        }

        public override void CalculateCollisionBounds()
        {
            this.animation.Position = Position;

            // Bounds stay unchanged until the animator has produced frame data.
            if (this.animation.FrameData == null) return;

            this.collisionBounds = this.animation.GetRectangle("collision_bound");
        }

        public override void Update(GameTime gameTime)
        {
            animation.Position = Position;
            // The animation advances first, so the "hurt" and "hitbox" rectangles read below come
            // from this frame.
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);
            VerifyHurtHero();
            VerifyIsPissed();
            base.Update(gameTime);
            VerifyAditionalHitboxes();
            UpdateBounce();
            
        }

        private void UpdateBounce()
        {
            // The squash decays 5.6% toward zero each frame, so 0.3 becomes about 0.283 after one
            // frame. X and Y use opposite sines, so one axis stretches while the other shrinks.
            _bounceScale = MathHelper.Lerp(_bounceScale, 0, 0.056f);
            Vector2 animScale = Vector2.Zero;
            animScale.X = 1 + (float)Math.Sin(-_bounceVariation) * _bounceScale;
            animScale.Y = 1 + (float)Math.Sin(_bounceVariation) * _bounceScale;
            animation.Scale = animScale;
            _bounceVariation += 0.15f;
        }

        private float _bounceScale;
        private float _bounceVariation;

        private void BounceAnimation()
        {
            _bounceScale = 0.3f;
            _bounceVariation = 0;
        }
        private void MinorBounceAnimation()
        {
            _bounceScale = 0.1f;
            _bounceVariation = 0;
        }

        private void VerifyIsPissed()
        {
            if (IsPissed)
            {
                // The red shader factor ramps by 0.01 per frame to 1.3, taking 130 frames from
                // zero.
                _colorizeFactor = _colorizeFactor.StepTowards(1.3f, 0.01f);
                animation.Speed = 1.3f;
            }
        }
        private void VerifyAditionalHitboxes()
        {
            Rectangle hitBox = animation.GetRectangle("hitbox");
            if (hitBox == Rectangle.Empty) return;
            foreach (Rectangle swordBound in Sandbox.Self.hero.swordBounds)
            {
                // Each accepted hit sets invulTime to 10, so at most one sword bound scores per
                // frame, and a particle is placed at the centre of the overlap.
                if (swordBound.Intersects(hitBox) && Hurt(1, 10))
                {
                    Rectangle intersection = Rectangle.Intersect(hitBox, swordBound);
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(new Particle(Loader.LoadTexture("Particles/dano",Loader.ContentGroup.LEVEL), intersection.Center.ToVector2())
                    {
                        alphaDecay = .1f
                    });
                }
            }
        }

        private void DebugAnimationVar(string varName)
        {
            if (!animation.FrameData.AnimationVars.ContainsKey(varName)) return;
            Console.WriteLine(@"VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}", varName, animation.FrameData.AnimationVars[varName].IntValue, animation.FrameData.AnimationVars[varName].FloatValue, animation.FrameData.AnimationVars[varName].StringValue);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill) return;
          
            // Y is rounded to whole pixels while on the ground.
            if (OnGround) Position.Y = (int)Position.Y;
            this.animation.Position = this.Position;

            // The effect list is rebuilt every frame. While pissed, brightness is 1 + 0.5·factor,
            // reaching 1.65; a white tint is added while tintTimer is above zero.
            _effectList.Clear();
            if (IsPissed)
            {
                _effectFactor.SetValue(_colorizeFactor);
                _effectAddedBrightness.SetValue(1 + .5f * _colorizeFactor);
                _effectList.Add(_redSkin);
            }
            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }

            this.animation.DrawShaded(_effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Red * 0.5f);
                spriteBatch.DrawRectangle(this.collisionBounds, Color.LightSeaGreen * 0.8f);
                spriteBatch.DrawRectangle(new Rectangle(Position.intX(), Position.intY(), 2, 2), Color.Red * 0.8f);
            }
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
                return false;

            // Frames that set the animation variable inInvul to "1" refuse the hit and still apply
            // the given invulnerability time.
            if (animation.FrameData.AnimationVars.ContainsKey("inInvul") && animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
            {
                this.invulTime = invulTime;
                return false;
            }
            MinorBounceAnimation();
            // Every accepted hit removes exactly one HP here, whatever damage was passed.
            damage = 1;
            HP -= damage;
            if (HP <= 0)
                ChangeState("Death", true);
            else
            {
                // Only Idle is interrupted by the Hurt animation; hits in other states just lower
                // HP and tint the boss.
                if (currentState.name == "Idle")
                    ChangeState("Hurt", true);
            }
            this.invulTime = invulTime;
            tintTimer = 5;
            return base.Hurt(damage,invulTime);
        }

        private void VerifyHurtHero()
        {
            // The "hurt" rectangle is read from the current animation frame and deals 4 damage to
            // the hero on overlap; a true result clears the no-damage flag.
            _hurtBounds = animation.GetRectangle("hurt");
            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                float knockbackMultiplier = 1f;
                bool canDropObject = Sandbox.Self.hero.Hurt(4, this._hurtBounds, true, false, knockbackMultiplier);
                if (canDropObject)
                {
                    CanRecieveAchievement = false;
                }
            }
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }

    }
}

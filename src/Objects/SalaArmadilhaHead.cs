/*
 * A boss head driven by a Spriter animation, with eye sprites drawn outside the animation. The
 * constructor loads the head's .scml file, the eyeball and pupil textures and the looping boss
 * theme. Initialize then starts that theme, so it depends on the constructor having created the
 * sound first. Each draw places the eyes at animation points, with pupils shifted toward the hero,
 * before the body is rendered. A boomerang hitting the head raises BoomerandHitHead once per
 * boomerang. The end of the Recover clip notifies the owning boss. The end of Flinch returns to
 * Idle, though ChangeState ignores requests for Idle while the head is in Flipside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using MelneTia.Objects.Enemies;
using SpriterDotNet.MonoGame;
using MelneTia.Scenes;
using SpriterDotNet;
using SpriterDotNet.Providers;

namespace MelneTia.Objects
{
    class SalaArmadilhaHead : Enemy
    {
        public ShadedMonoGameAnimator animation;
        private Rectangle _hurtBounds;
        private readonly List<Effect> _effectList = new List<Effect>();
        private EffectParameter _tintEffectColor;
        public Rectangle Area;
        private Hero _hero;
        private Texture2D _eyeTexture;
        private Texture2D _eyeTexturePonto;
        public Channel bossMusic;
        public float MAXHP;
        /// <summary>
        /// Owner passed in at construction. The end of the Recover clip reports to it.
        /// </summary>
        private SalaArmadilhaBoss _boss;

        /// <summary>
        /// Raised when a boomerang touches the head for the first time; subscribers decide what the
        /// hit means.
        /// </summary>
        public Action BoomerandHitHead;

        public SalaArmadilhaHead(SalaArmadilhaBoss boss)
             : base(null, null)
        {
            _boss = boss;

            var reader = new System.IO.StreamReader("Content/Enemies/DLC_MINIBOSS/salaarmadilha/salaarmadilha_cabeca.scml");

            _eyeTexture = Loader.LoadTexture("Enemies/DLC_MINIBOSS/salaarmadilha/particles/salaarmadilha_globoocular", Loader.ContentGroup.LEVEL);
            _eyeTexturePonto = Loader.LoadTexture("Enemies/DLC_MINIBOSS/salaarmadilha/particles/salaarmadilha_pupila", Loader.ContentGroup.LEVEL);

            var spriter = SpriterReader.Default.Read(reader.ReadToEnd());
            var providerFactory = new DefaultProviderFactory<SpriterDotNet.MonoGame.ISprite, string>(new Config());

            RegisterTextures(spriter, "Enemies/DLC_MINIBOSS/salaarmadilha", providerFactory);

            animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
            animation.Position = Position;

            animation.DrawOffset.Y = 1;

            ApplyGravity = false;

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            // CloseBoca and Flinch share UpdateOpenBoca as their per-frame handler. CloseBoca
            // registers no start or finish callback.
            AddState("Death", UpdateDeath);
            AddState("Idle", UpdateIdle);
            AddState("Flipside", UpdateFlipside);
            AddState("Recover", UpdateRecover);
            AddState("OpenBoca", UpdateOpenBoca);
            AddState("CloseBoca", UpdateOpenBoca);
            AddState("Flinch", UpdateOpenBoca);

            animation.AddStartCallback("Death", OnStartDeath);
            animation.AddStartCallback("Idle", OnStartIdle);
            animation.AddStartCallback("Recover", OnStartRecover);
            animation.AddStartCallback("Flipside", OnStartFlipside);
            animation.AddStartCallback("OpenBoca", OnStartOpenBoca);
            animation.AddStartCallback("Flinch", OnStartFlinch);

            animation.AddFinishCallback("Death", OnFinishDeath);
            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("Recover", OnFinishRecover);
            animation.AddFinishCallback("Flipside", OnFinishFlipside);
            animation.AddFinishCallback("OpenBoca", OnFinishOpenBoca);
            animation.AddFinishCallback("Flinch", OnFinishFlinch);

            collidesWithSolid = false;
            ignoresSemiSolid = true;
            isSolid = false;

            // ChangeState is called while currentState is still null. The null-conditional check
            // in ChangeState lets this first call through.
            ChangeState("Idle");
            HP = 57;
            MAXHP = 100;

            // Registered here so that InitMusic, called later from Initialize, can find
            // "bossTheme" in SoundManager.soundList. Without it that indexer would throw.
            SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", MODE.LOOP_NORMAL | MODE._2D);
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            // Runs before base.Initialize, so the music starts during scene initialization.
            InitMusic();

            base.Initialize();
        }

        static Vector4[] InitializeColors()
        {
            // Each byte-range RGBA value is divided by 255 to get shader-ready 0 to 1 floats, e.g.
            // 60 becomes about 0.235.
            return new[] 
            {
                 new Vector4(115, 189, 94, 255) / 255f,
                 new Vector4(60, 136, 70, 255) / 255f,
                 new Vector4(19, 100, 80, 255) / 255f,
                 new Vector4(115, 189, 94, 255) / 255f,
                 new Vector4(60, 136, 70, 255) / 255f,
                 new Vector4(19, 100, 80, 255) / 255f,
            };
        }

        public void InitMusic()
        {
            var s = SoundManager.soundList["bossTheme"];
            // Sets FMOD loop points so that, under the LOOP_NORMAL mode set at creation, playback
            // repeats the section from 12.8 s to 51.2 s of the track. This acts on the shared
            // sound, so every channel playing it loops the same way.
            s.setLoopPoints(12800, TIMEUNIT.MS, 51200, TIMEUNIT.MS);
            // The returned channel is kept in bossMusic, so other code can change or stop this
            // playback. It plays on the scene-music channel group at 60% volume.
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(0.6f);
        }

        /// <summary>
        /// Walks every file in every Spriter folder. Sound files are registered with SoundManager
        /// as non-looping 2D sounds under their file name and bound to the provider by that name.
        /// Every other file is loaded as a LEVEL-group texture and bound as a sprite. If the loader
        /// returns null, that file is left without a sprite.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<SpriterDotNet.MonoGame.ISprite, String> providerFactory)
        {
            foreach (var folder in spriter.Folders)
            {
                foreach (var file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        string path = FormatPath(folder, file, spriterName);

                        var soundPath = "Content/" + path + ".wav";
                        var sound = SoundManager.CreateSound(file.Name, soundPath, MODE.LOOP_OFF | MODE._2D);

                        providerFactory.SetSound(spriter, folder, file, file.Name);
                    }
                    else
                    {
                        var texturePath = FormatPath(folder, file, spriterName);
                        Texture2D texture = null;
                        
                        texture = Loader.Load<Texture2D>(texturePath, Loader.ContentGroup.LEVEL);

                        if (texture != null)
                        {
                            var sprite = new SpriterDotNet.MonoGame.Sprites.TextureSprite(texture);
                            providerFactory.SetSprite(spriter, folder, file, sprite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips the extension and joins the parts, e.g. folder "" and file "eye.png" give
        /// "&lt;spriterName&gt;/eye", while folder "fx" gives "&lt;spriterName&gt;/fx/eye".
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(file.Name);
            if (String.IsNullOrEmpty(folder.Name))
                return string.Format("{0}/{1}", spriterName, name);
            return string.Format("{0}/{1}/{2}", spriterName, folder.Name, name);
        }

        #region Tree States

        private void OnStartIdle()
        {

        }

        private void UpdateIdle()
        {

        }

        private void OnFinishIdle()
        {

        }

        private void OnStartDeath()
        {

        }

        private void UpdateDeath()
        {

        }

        private void OnFinishDeath()
        {
            
        }

        private void OnStartFlipside()
        {

        }

        private void UpdateFlipside()
        {
            
        }

        private void OnFinishFlipside()
        {
            
        }

        private void OnStartOpenBoca()
        {

        }

        private void UpdateOpenBoca()
        {

        }

        private void OnFinishOpenBoca()
        {

        }

        private void OnStartRecover()
        {

        }

        private void UpdateRecover()
        {

        }

        private void OnFinishRecover()
        {
            // Fired by the animator when the Recover clip ends. The boss decides what happens
            // next.
            _boss.RecoverAnimationEnded();
        }

        private void OnStartFlinch()
        {

        }

        private void UpdateFlinch()
        {

        }

        private void OnFinishFlinch()
        {
            // Returns to Idle when Flinch ends. This still goes through the Flipside guard in
            // ChangeState.
            ChangeState("Idle");
        }

        #endregion

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // Idle requests are dropped while the current state is Flipside. For example, Flipside
            // followed by ChangeState("Idle") keeps Flipside and its animation. Leaving Flipside
            // needs a change to some other state first.
            if (state == "Idle")
            {
                if (currentState?.name == "Flipside")
                    return;
            }
            // Unknown state names make the dictionary lookup throw.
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
            animation.Position = Position;

            // Before the first animated frame there is no FrameData, and the previous bounds stay
            // in place.
            if (animation.FrameData == null)
                return;

            collisionBounds = animation.GetRectangle("collision_bound");
            
        }

        public override void Update(GameTime gameTime)
        {
            // Synced before advancing, so this frame's hurt rectangle is computed from the
            // pre-update position.
            animation.Position = Position;
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);

            VerifyHurtHero();
            base.Update(gameTime);

            VerifyAnimationRotation();
        }

        private void VerifyAnimationRotation()
        {
            animation.Rotation = _rotation;
        }

        private void DebugAnimationVar(string varName)
        {
            if (animation.FrameData.AnimationVars.ContainsKey(varName))
                Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}", varName, animation.FrameData.AnimationVars[varName].IntValue,
                    animation.FrameData.AnimationVars[varName].FloatValue, animation.FrameData.AnimationVars[varName].StringValue);
        }

        public override void OnCollide(Object2D otherObject)
        {


            // TargetsHit on the boomerang prevents repeat events from the same projectile while it
            // overlaps the head across several frames.
            if(otherObject is MelneTia.Objects.Projectiles.BoomerangProjectile && 
                (otherObject as MelneTia.Objects.Projectiles.BoomerangProjectile).TargetsHit.Contains(this) == false)
            {
                BoomerandHitHead?.Invoke();
            }

            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill)
                return;

            if (OnGround)
            {
                Position.Y = (int)Position.Y;
            }
            animation.Position = Position;

            _effectList.Clear();

            // The eyes are drawn with plain SpriteBatch calls before the shaded body, and the
            // effect list is cleared again afterward before the tint check.
            DrawEyes(spriteBatch);

            _effectList.Clear();

            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }

            animation.DrawShaded(_effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Red * 0.5f);
                spriteBatch.DrawRectangle(collisionBounds, Color.LightSeaGreen * 0.8f);
                spriteBatch.DrawRectangle(new Rectangle(Position.intX(), Position.intY(), 2, 2), Color.Red * 0.8f);
            }
        }

        private void DrawEyes(SpriteBatch spriteBatch)
        {
            // Only the presence of "right_eye" is checked. Frames with that point are expected to
            // also provide "left_eye".
            if (animation.HasPoint("right_eye"))
            {
                

                var leftEyePoint = animation.GetPoint("left_eye");
                var rightEyePoint = animation.GetPoint("right_eye");

                var leftEye = new Vector2(_hero.Position.X, (int)_hero.Position.Y);
                // Both directions are measured from the head's Position, not from each eye point,
                // so the two pupils always shift the same way.
                var leftEyeDirection = leftEye - Position;

                var rightEye = new Vector2(_hero.Position.X, (int)_hero.Position.Y);
                var rightEyeDirection = rightEye - Position;

                // A negative half-size offset centers the texture on an eye point, with one extra
                // pixel upward. For example, an 8x8 texture gives (-4, -5).
                var origin = new Vector2(-_eyeTexture.Width / 2, -_eyeTexture.Height / 2 -1);

                leftEyeDirection.Normalize();
                rightEyeDirection.Normalize();

                // The pupil sits 3 px from the eye center along the unit vector toward the hero. A
                // hero straight to the right gives an offset of (+3, 0).
                var lePosition = leftEyePoint + leftEyeDirection * 3;
                var rePosition = rightEyePoint + rightEyeDirection * 3;

                // draw eyes:
                spriteBatch.Draw(_eyeTexture, leftEyePoint + origin, Color.White);
                // The right eyeball and pupil are drawn mirrored. With a zero origin, the flip
                // mirrors the image inside the same rectangle, so the position matches the
                // unflipped call.
                spriteBatch.Draw(_eyeTexture, rightEyePoint + origin, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

                // draw pupils
                spriteBatch.Draw(_eyeTexturePonto, lePosition + origin, Color.White);
                spriteBatch.Draw(_eyeTexturePonto, rePosition + origin, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            }
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Always refuses damage, so HP is not reduced through Hurt.
            return false;
        }

        private void VerifyHurtHero()
        {
            // The "hurt" rectangle comes from the current frame. Overlap with the hero's collision
            // bounds deals 4 damage with a fixed direction of +1.
            _hurtBounds = animation.GetRectangle("hurt");
            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                var direction = +1;
                bool dealedDamage = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, direction, "");
            }
        }

        public override string CalculateDrops()
        {
            // Returns "NoDrop" so the head yields no item drop.
            return "NoDrop";
        }
    }
}

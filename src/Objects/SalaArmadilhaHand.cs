/*
 * A boss hand driven by a Spriter animation. The constructor reads the hand's .scml file and
 * registers its textures and sounds. It also maps each state name to an animation of the same
 * name, so ChangeState swaps the update handler and plays the matching clip together. Initialize
 * must run after the scene holds both a CustomMarker named after this object plus "Area" and a
 * SalaArmadilhaBoss, because it looks both up. Each Update advances the animation, eases Position
 * toward DesiredPosition, and damages the hero on contact with the "hurt" rectangle. Touching the
 * hero also hands the collision bounds to the boss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.Providers;

namespace MelneTia.Objects
{
    class SalaArmadilhaHand : Enemy
    {
        /// <summary>
        /// Its Position is copied from this object's Position before every update, bounds query and
        /// draw, so its rectangles are always in world space.
        /// </summary>
        public ShadedMonoGameAnimator animation;
        private Rectangle _hurtBounds;
        private readonly List<Effect> _effectList = new List<Effect>();
        private EffectParameter _tintEffectColor;
        /// <summary>
        /// Rectangle from the matching CustomMarker; its center is the resting point and its Bottom
        /// is the ground line used by SetYPosOnGround.
        /// </summary>
        public Rectangle Area;
        private Hero _hero;
        private float _colorizeFactor;
        public Vector2 IdealPosition { get; private set; }
        /// <summary>
        /// Target that UpdateHandPosition eases Position toward each frame; moving the hand means
        /// writing here, not to Position.
        /// </summary>
        public Vector2 DesiredPosition;
        /// <summary>
        /// Fraction of the remaining gap closed per update, with no scaling by elapsed time. For
        /// example, 100 px away gives steps of 7, then 6.51, and so on.
        /// </summary>
        public float DesiredMovementSpeed = 0.07f;
        public Channel bossMusic;
        public float MAXHP;

        /// <summary>
        /// Mirroring is expressed as a negative X scale on the animator. The setter keeps the
        /// existing Y scale, and the getter only reports true for exactly -1.
        /// </summary>
        public bool flipHorizontal
        {
            get => animation.Scale.X == -1;
            set => animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y);
        }

        private SalaArmadilhaBoss _boss;

        public SalaArmadilhaHand()
            : base(null, null)
        {
            // The Spriter document is read from disk as raw text and parsed below. The textures it
            // names go through the content Loader instead.
            var reader = new System.IO.StreamReader("Content/Enemies/DLC_MINIBOSS/salaarmadilha/salaarmadilha_mao.scml");

            var spriter = SpriterReader.Default.Read(reader.ReadToEnd());
            var providerFactory = new DefaultProviderFactory<SpriterDotNet.MonoGame.ISprite, string>(new Config());

            RegisterTextures(spriter, "Enemies/DLC_MINIBOSS/salaarmadilha", providerFactory);

            // Only the first entity in the .scml file is animated.
            animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
            animation.Position = Position;

            animation.DrawOffset.Y = 1;

            ApplyGravity = false;

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            crossbowLock = false;

            AddState("Idle", UpdateIdle);
            AddState("Death", UpdateDeath);
            AddState("Slap01", UpdateSlap01);
            AddState("Slap02", UpdateSlap02);
            AddState("Clap", UpdateClap);
            AddState("Slam", () => { });

            animation.AddStartCallback("Idle", OnStartIdle);
            animation.AddStartCallback("Death", OnStartDeath);
            animation.AddStartCallback("Slap01", OnStartSlap01);
            animation.AddStartCallback("Slap02", OnStartSlap02);
            animation.AddStartCallback("Clap", OnStartClap);

            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("Death", OnFinishDeath);
            animation.AddFinishCallback("Slap01", OnFinishSlap01);
            animation.AddFinishCallback("Slap02", OnFinishSlap02);
            animation.AddFinishCallback("Clap", OnFinishClap);

            collidesWithSolid = false;
            ignoresSemiSolid = true;
            isSolid = false;

            // Idle is entered before HP is set, so the Idle clip is already playing when the
            // object is first updated.
            ChangeState("Idle");
            HP = 57;
            MAXHP = 100;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;

            var customMarkers = Sandbox.Self.GetObjects<CustomMarker>();
            // Matches the marker by naming convention, e.g. an object named "HandL" needs a marker
            // named "HandLArea". First() throws if no marker matches.
            Area = customMarkers.Where(cm => cm.name == this.name + "Area").First().area;

            IdealPosition = Area.Center.ToVector2();
            DesiredPosition = IdealPosition;

            // Takes the first boss in the scene and throws if there is none. OnCollide relies on
            // this reference.
            _boss = Sandbox.Self.GetObjects<SalaArmadilhaBoss>().First();

            base.Initialize();
        }

        static Vector4[] InitializeColors()
        {
            // Each byte-range RGBA value is divided by 255 into the 0 to 1 range shaders expect,
            // e.g. 115 becomes about 0.451.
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

        /// <summary>
        /// With softSet the hand only gets a new target and glides down through the lerp in Update.
        /// Otherwise it snaps to the ground line at once as well.
        /// </summary>
        public void SetYPosOnGround(bool softSet = false)
        {
            DesiredPosition.Y = Area.Bottom;
            if (!softSet)
                Position.Y = Area.Bottom;
        }

        /// <summary>
        /// Walks every file of every Spriter folder. Sound files are registered with SoundManager
        /// under their file name as non-looping 2D sounds and linked to the provider by that name.
        /// Every other file is loaded as a texture in the LEVEL content group. A file whose texture
        /// fails to load gets no sprite.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<SpriterDotNet.MonoGame.ISprite, String> providerFactory)
        {
            foreach (var folder in spriter.Folders)
            {
                foreach (var file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        var soundPath = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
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
        /// Builds the content name without an extension, e.g. folder "fx" and file "spark.png" give
        /// "&lt;spriterName&gt;/fx/spark". A nameless folder drops the middle segment.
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

        private void OnStartSlap01()
        {

        }

        private void UpdateSlap01()
        {

        }

        private void OnFinishSlap01()
        {

        }

        private void OnStartSlap02()
        {

        }

        private void UpdateSlap02()
        {

        }

        private void OnFinishSlap02()
        {

        }

        private void OnStartClap()
        {

        }

        private void UpdateClap()
        {

        }

        private void OnFinishClap()
        {

        }

#endregion

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // An unregistered state name makes the dictionary lookup throw. Passing
            // changeAnimation false switches logic but leaves the current clip running.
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

            // FrameData is null until the animator has produced a frame, and then the previous
            // collision bounds are kept.
            if (animation.FrameData == null)
                return;

            collisionBounds = animation.GetRectangle("collision_bound");
        }

        public override void Update(GameTime gameTime)
        {
            // Copied before the animator update, so the hurt check below uses the position from
            // before this frame's lerp.
            animation.Position = Position;
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);

            UpdateHandPosition();

            VerifyHurtHero();

            // Rotation is pushed to the animator after the base update, so any change to _rotation
            // made during it shows this frame.
            base.Update(gameTime);

            VerifyAnimationRotation();
        }

        private void UpdateHandPosition()
        {
            Position = Vector2.Lerp(Position, DesiredPosition, DesiredMovementSpeed);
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
            if (otherObject is Hero)
            {
                // The boss receives this hand's collision bounds and decides about hero damage
                // itself.
                _boss.VerifyDHeroDamage(this.collisionBounds);
            }

            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill)
                return;

            // Truncating Y to a whole pixel while grounded keeps the sprite on integer rows.
            if (OnGround)
            {
                Position.Y = (int)Position.Y;
            }
            animation.Position = Position;

            // The effect list is rebuilt every frame. The tint shader is added only while
            // tintTimer is positive, with white as its color.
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

        public override bool Hurt(int damage, int invulTime = 0)
        {
            // Always refuses damage, so attacks routed through Hurt never lower HP here.
            return false;
        }

        private void VerifyHurtHero()
        {
            // The "hurt" rectangle is re-read from the current animation frame on every update.
            // Overlap with the hero deals 4 damage with direction fixed at +1.
            _hurtBounds = animation.GetRectangle("hurt");
            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                var direction = +1;
                bool dealedDamage = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, direction, "");
            }
        }

        public override string CalculateDrops()
        {
            // Returns "NoDrop" so defeating the hand yields nothing.
            return "NoDrop";
        }
    }
}

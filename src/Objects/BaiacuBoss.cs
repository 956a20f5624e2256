/*
 * Runs an enemy that switches between a small hopping form and an inflated form. Each named state
 * has an update method that runs every frame, and its Spriter animation carries start and finish
 * callbacks that chain it into the next state. The small form bounces off walls, the hero's sword
 * and shield, and inflates after a stretch in water, spawning a second copy when the shared
 * BaiacuManager allows it. The inflated form runs an aim, charge, bounce and slow-down cycle in
 * water; out of water it either deflates or switches to a gravity-bound "dry" variant that
 * reinflates once back in water. Update syncs the animator, checks contact damage and applies tint
 * and rotation, while Draw layers shader effects; Initialize must run once the scene holds the
 * hero, markers, water area and manager it looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using System.IO;
using SpriterDotNet.Providers;
using MelneTia.Engine.Core;
using SpriterDotNet.MonoGame.Sprites;
using System.IO.IsolatedStorage;
using MelneTia.Objects.Particles;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects
{
    /// <summary>
    /// Two instances can exist in one fight; they coordinate through BaiacuManager and through
    /// OnCollide.
    /// </summary>
    class BaiacuBoss : Enemy
    {
        /// <summary>
        /// Passes null for both base arguments and does all animation, shader, state and sound
        /// setup itself; scene lookups are left to Initialize.
        /// </summary>
        public BaiacuBoss() : base(null, null)
        {
            // Animation
            StreamReader streamReaderA = new StreamReader("Content/Enemies/DLC_MINIBOSS/baiacus/baiacu_frames.scml");
            // Parses the whole .scml text at once; the first entity in it becomes the animated
            // body.
            Spriter spriterA = SpriterReader.Default.Read(streamReaderA.ReadToEnd());

            // Configure SpriterDotNet providers
            //  - Sprites are cached so MonoGame's content loader can be used. This also requires to specialize ISprite interface.
            DefaultProviderFactory<ISprite, string> providerFactoryA = new DefaultProviderFactory<ISprite, string>(new Config());

            // Fills the provider factory with the sprites and sounds that the animator created
            // next draws from.
            RegisterTextures(spriterA, "Enemies/DLC_MINIBOSS/baiacus", providerFactoryA);

            animation = new ShadedMonoGameAnimator(spriterA.Entities[0], providerFactoryA) ;

            animation.Position = Position;
            animation.DrawOffset.Y = 1;

        
            // Loaded into the LEVEL content group, like the textures, so its lifetime follows the
            // level's content.
            this._redSkin = Loader.Load<Effect>("Shaders/Gorillize", Loader.ContentGroup.LEVEL);

            // The fixed tint for the angry look; 255, 58, 58 becomes a 0–1 vector for the shader.
            this._redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());
            this._redSkin.Parameters["colors"].SetValue(InitializeColors());

            // These parameter handles are cached once so Draw can set the blend amount each frame
            // without looking them up by name.
            this._effectFactor = this._redSkin.Parameters["factor"];
            this._effectAddedBrightness = this._redSkin.Parameters["addedBrightness"];

            // Handle into the shared tint effect; Draw sets it to white while tintTimer runs after
            // a hit.
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            // States
            this.AddState("IdleMini", UpdateIdleMini);
            // Each state name here is also the animation name ChangeState plays, so every name
            // must exist in the Spriter entity.
            this.AddState("Dead", UpdateDead);
            this.AddState("BounceHor", UpdateBounceHor);
            this.AddState("BounceVer", UpdateBounceVer);
            this.AddState("IdleBig", UpdateIdleBig);
            this.AddState("Morte", UpdateMorte);
            this.AddState("Inflate", UpdateInflate);
            this.AddState("Deflate", UpdateDeflate);
            this.AddState("BounceHorDry", UpdateBounceHorDry);
            this.AddState("BounceVerDry", UpdateBounceVerDry);
            this.AddState("IdleBigDry", UpdateIdleBigDry);
            this.AddState("InflateDuplicate", UpdateInflateDuplicate);

            // Add callbacks
            animation.AddStartCallback("IdleMini", OnStartIdleMini);
            // Start callbacks do per-entry setup such as resetting timers, gravity and the
            // Inflated flag.
            animation.AddStartCallback("Dead", OnStartDead);
            animation.AddStartCallback("BounceHor", OnStartBounceHor);
            animation.AddStartCallback("BounceVer", OnStartBounceVer);
            animation.AddStartCallback("IdleBig", OnStartIdleBig);
            animation.AddStartCallback("Morte", OnStartMorte);
            animation.AddStartCallback("Inflate", OnStartInflate);
            animation.AddStartCallback("Deflate", OnStartDeflate);
            animation.AddStartCallback("BounceHorDry", OnStartBounceHorDry);
            animation.AddStartCallback("BounceVerDry", OnStartBounceVerDry);
            animation.AddStartCallback("IdleBigDry", OnStartIdleBigDry);
            animation.AddStartCallback("InflateDuplicate", OnStartInflateDuplicate);

            // Finish callbacks chain one state into the next; IdleMini, IdleBig and IdleBigDry
            // have none, so those states are left only through update logic.
            animation.AddFinishCallback("Dead", OnFinishDead);
            animation.AddFinishCallback("BounceHor", OnFinishBounceHor);
            animation.AddFinishCallback("BounceVer", OnFinishBounceVer);
            animation.AddFinishCallback("Morte", OnFinishMorte);
            animation.AddFinishCallback("Inflate", OnFinishInflate);
            animation.AddFinishCallback("Deflate", OnFinishDeflate);
            animation.AddFinishCallback("BounceHorDry", OnFinishBounceHorDry);
            animation.AddFinishCallback("BounceVerDry", OnFinishBounceVerDry);
            animation.AddFinishCallback("InflateDuplicate", OnFinishInflateDuplicate);

            // Collides with solid tiles, passes through semi-solid ones, and does not block other
            // objects.
            this.collidesWithSolid = true;
            this.ignoresSemiSolid = true;
            this.isSolid = false;
        
            // Must come after the states and callbacks are registered, because ChangeState looks
            // the name up in the state table and plays the matching animation.
            this.ChangeState("IdleMini");

            // MAXHP is kept as a float beside the integer HP.
            this.HP = 1000;
            this.MAXHP = 1000f;

            // Registered by name so PlaySceneSoundFX can look them up; the Splash and Quica names
            // are picked at random by a numeric suffix.
            SoundManager.CreateSound("Powerdown", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Powerdown.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Powerup", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Powerup.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Quica1", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Quica1.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Quica2", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Quica2.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Quica3", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Quica3.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Splash1", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Splash1.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Splash2", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Splash2.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Splash3", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Splash3.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Splash4", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Splash4.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Splash5", "Content/Enemies/DLC_MINIBOSS/baiacus/Sound/Splash5.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

        }

        /// <summary>
        /// Flip is stored as the sign of the animator's scale; the getter is true only when the
        /// scale is exactly -1.
        /// </summary>
        public bool flipHorizontal { get => animation.Scale.X == -1; set => animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y); }
        public bool flipVertical { get => animation.Scale.Y == -1; set => animation.Scale = new Vector2(animation.Scale.X, value ? -1 : 1); }
        /// <summary>
        /// First() throws if the scene lacks a "HorizontalLimitation" or "Arena" marker, a
        /// MovableWaterArea or a BaiacuManager; the deadzone list may be empty.
        /// </summary>
        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            var markers = Sandbox.Self.GetObjects<CustomMarker>();
            _horizontalLimits = markers.Where(cm => cm.name == "HorizontalLimitation").First().area;
            _movableWater = Sandbox.Self.GetObjects<MovableWaterArea>().First();
            _manager = Sandbox.Self.GetObjects<BaiacuManager>().First();
            _deadzones = Sandbox.Self.GetObjects<CustomMarker>().Where(cm=>cm.name == "Deadzone").Select(dz=>dz.area).ToList();

            _arena = markers.Where(cm => cm.name == "Arena").First().area;
            base.Initialize();
         
        }

        /// <summary>
        /// Builds the palette for the shader's colors parameter; dividing by 255 maps each channel
        /// to 0–1, so 102 becomes 0.4.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            var colors = new Vector4[6];

            colors[0] = new Vector4(102, 192, 233, 255) / 255;
            colors[1] = new Vector4(64, 131, 230, 255) / 255;
            colors[2] = new Vector4(77, 101, 166, 255) / 255;
            colors[3] = new Vector4(76, 62, 120, 255) / 255;
            colors[4] = new Vector4(51, 31, 72, 255) / 255;
            colors[4] = new Vector4(51, 31, 72, 255) / 255;
            return colors;
        }

        /// <summary>
        /// Walks every file of every Spriter folder, registering sounds with the sound manager and
        /// textures with the provider factory under the same folder/file identity the animator
        /// uses.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {  
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                { 
                    if(file.Type == SpriterFileType.Sound)
                    {
                        // Sound paths are built on disk under Content/ with a .wav extension added
                        // to the extensionless name.
                        var path = "Content/"+ FormatPath(folder, file, spriterName) + ".wav";
                        var sound = SoundManager.CreateSound(file.Name, path, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        // The provider maps the Spriter file to the sound name just registered, so
                        // animation sound triggers play it.
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                    } else
                    {
                        string path = this.FormatPath(folder, file, spriterName);
                        Texture2D texture = null;
                        // Textures go through the content loader by asset name; a null result
                        // simply leaves that file without a sprite.
                        texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);
                        if(texture != null)
                        {
                            TextureSprite textureSprite = new TextureSprite(texture);
                            providerFactory.SetSprite(spriter, folder, file, textureSprite);
                        }                        
                    }
                }
            }
        }
        
        /// <summary>
        /// Drops the file extension and prefixes the folder when it has one: "body/head.png" under
        /// "baiacus" gives "baiacus/body/head", while an empty folder name gives "baiacus/head".
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.Name);

            if (string.IsNullOrEmpty(folder.Name))
            {
                return string.Format("{0}/{1}", spriterName, fileNameWithoutExtension);
            }

            return string.Format("{0}/{1}/{2}", spriterName, folder.Name, fileNameWithoutExtension);
        }

        /// <summary>
        /// Entering the small form clears Inflated and restarts the water countdown that leads to
        /// inflation.
        /// </summary>
        private void OnStartIdleMini()
        {
            Inflated = false;
            _timeToInflate = TotalTimeToInflate;
        }

        /// <summary>
        /// Order matters: the hop is set first, then wall, sword and shield checks may override its
        /// velocity, and the water check last can damp it or switch state.
        /// </summary>
        private void UpdateIdleMini()
        {
            VerifyBounces();
            VerifyBounceOnWall();
            VerifyBounceBySword();
            VerifyBounceOnShield();
            VerifyOnWater();
        }

        private void VerifyBounces()
        {
            // On the ground the fish hops again every frame it touches down, with a random splash
            // sound.
            if (this.OnGround)
            {
                SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);
                float variation = 1.7f;
                // Summing two uniform values in ±1.7 gives a range of ±3.4 that clusters near
                // zero, so most hops are short sideways.
                var horVelocity = RNG.NextFloat(-variation, variation) + RNG.NextFloat(-variation, variation);
                // Negative Y is upward; the hop speed falls between -2 and -6.6.
                var verVelocity = RNG.NextFloat(-2, -2 * 3.3f);
                // When the water is about to rise the hop is stretched, e.g. -4 becomes -10, to
                // clear it.
                if (_movableWater.AboutToAscend)
                {
                    verVelocity *= 2.5f;
                }
                // Outside the horizontal limits a hop heading further out is reversed back toward
                // the middle, while a hop already heading inward is kept.
                if (Position.X > _horizontalLimits.Right && horVelocity > 0)
                {
                    horVelocity *= -1;
                } else if(Position.X < _horizontalLimits.Left && horVelocity < 0)
                {
                    horVelocity *= -1;
                }
                Velocity = new Vector2(horVelocity, verVelocity);
                // Hops steeper than -3.3 spin; flatter ones reset rotation and pick a random flip
                // in each axis.
                if (verVelocity < -3.3)
                {
                    _rotationVelocity = RNG.NextFloat(-50, -50);
                } else
                {
                    _rotationVelocity = 0;
                    Rotation = 0;
                    this.flipHorizontal = RNG.NextBool();
                    this.flipVertical = RNG.NextBool();
                }
            }
            else
            {
                this.Velocity.X = Velocity.X.StepTowards(0, 0.01f);
                _rotationVelocity = Velocity.X.StepTowards(0, 0.01f);

                // While falling into water that is about to rise, downward speed drops by 10% a
                // frame, e.g. 5 becomes 4.5.
                if (this.OnWater && _movableWater.AboutToAscend && this.Velocity.Y > 0)
                {
                    this.Velocity.Y = MathHelper.Lerp(this.Velocity.Y, 0, 0.1f);
                }
            }
        }
        private void VerifyBounceOnWall()    
        {
            // Probes a point 2 px outside the leading side at mid height; zero horizontal speed
            // counts as moving left.
            var point = (Velocity.X <= 0) ? new Point(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y) : new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y);
            if (Sandbox.Self.PointCast(point))
            {
                SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);
                Velocity.Y -= 1.5f;
                // Reverses and amplifies horizontal speed, so 2 becomes -2.7, and adds a small
                // upward kick; the sprite flips to face the new direction.
                Velocity.X *= -1.35f;
                this.flipHorizontal = !this.flipHorizontal;
            }
        }

        /// <summary>
        /// Redirects the current speed straight away from the other fish along the line between
        /// their centres, keeping its magnitude.
        /// </summary>
        private void BounceOnBaiacu(BaiacuBoss otherBoss)
        {
            var bounceVelocity = otherBoss.Position - Position;
            bounceVelocity.Normalize();
            Velocity = -(bounceVelocity) * Velocity.Length();

            // baiacuHitCounter grows by one each Update, so sounds and state changes from
            // fish-to-fish contact happen at most once every 60 frames.
            if(baiacuHitCounter < 60)
            {
                return;
            }

            baiacuHitCounter = 0;
            // Only an inflated fish in IdleBig switches to a bounce animation; in any other state
            // the contact just splashes.
            if (currentState.name == "IdleBig")
            {
                ChangeState(RNG.NextBool(0.5f) ? "BounceHor" : "BounceVer");
                SoundManager.PlaySceneSoundFX("Quica" + RNG.NextInt(1, 4), false);
            } else
            {
                SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);
            }
           
        }

        private void VerifyBounceBySword()
        {
            // Acts only when invulTime is exactly 10; any other value, including 0, skips the
            // bounce, so the reaction is tied to a Hurt call that set that value.
            if (this.invulTime != 10)
            {
                return;
            }

            foreach (var rectangle in this._hero.swordBounds)
            {
                if (rectangle.Intersects(this.collisionBounds))
                {
                    // Aims from a point 60 px above the hero's position, so the fish is knocked
                    // away from the hero and generally upward.
                    var bounceVelocity = this._hero.Position - new Vector2(0, 60) - Position;
                    bounceVelocity.Normalize();
                    // Speed is clamped to 3–10 before the 1.3 boost, so a slow fish at speed 1
                    // leaves at 3.9 and a fast one at most 13.
                    this.Velocity = -bounceVelocity * MathHelper.Clamp(Velocity.Length(), 3, 10) * 1.3f;
                    // Forces the knock-back upward even when the hero is below.
                    if (Velocity.Y > 0)
                    {
                        Velocity.Y *= -1;
                    }
                    SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);
                }
            }
        }

        private void VerifyBounceOnShield()
        {
            var shieldBound = this._hero.shieldBounds;
            // An empty rectangle means the hero has no shield raised.
            if (shieldBound == Rectangle.Empty)
            {
                return;
            }

            if (this.collisionBounds.Intersects(shieldBound))
            {
                // A hero state name containing "up" means the shield faces upward, so the fish is
                // bounced vertically.
                if (_hero.currentState.name.Contains("up"))
                {
                    if (Velocity.Y > 0)
                    {
                        Velocity.Y = -Velocity.Y * 0.8f;
                    }
                    // Downward speed is reflected at 80% and then held to -8…-2, so 5 becomes -4
                    // and a weak -1 becomes -2; the position snaps just above the shield so
                    // contact does not repeat next frame.
                    this.Velocity.Y = MathHelper.Clamp(Velocity.Y, -2 + -2 * 3, -2);
                    this.Position.Y = shieldBound.Top - (this.collisionBounds.Height / 2) - 2;
                    SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);
                }
                else if (_hero.animation.flip == SpriteEffects.None)
                {
                    if (Velocity.X < 0)
                    {
                        Velocity.X = -Velocity.X * 0.8f;
                    }
                    // With the hero facing right the fish is pushed right at 2–8 and placed just
                    // past the shield's right edge; the branch below mirrors this for the left.
                    Velocity.X = MathHelper.Clamp(Velocity.X, 2, 2 + 2 * 3);
                    this.Position.X = shieldBound.Right + (this.collisionBounds.Width / 2) + 2;
                    SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);

                }
                else if (_hero.animation.flip == SpriteEffects.FlipHorizontally)
                {
                    if (Velocity.X > 0)
                    {
                        Velocity.X = -Velocity.X * 0.8f;
                    }
                    // Mirror of the right-facing case: speed held to -8…-2 and the fish placed
                    // left of the shield.
                    Velocity.X = MathHelper.Clamp(Velocity.X, -2 + -2 * 3, -2);
                    this.Position.X = shieldBound.Left - (this.collisionBounds.Width / 2) - 2;
                    SoundManager.PlaySceneSoundFX("Splash" + RNG.NextInt(1, 6), false);

                }

            }
        }

        private void VerifyOnWater()
        {
            if (OnWater)
            {
                // In water the fish floats without gravity, drifts to a stop and turns toward the
                // hero.
                ApplyGravity = false;
                Velocity = Velocity.StepTowards(Vector2.Zero, 0.1f);
                this.flipHorizontal = this.Position.X < _hero.Position.X;
                // Pre-decrement from 40 means inflation starts on the 40th consecutive water
                // frame; leaving the water restarts the count.
                if (--_timeToInflate == 0)
                {
                    Inflate();
                    return;
                }

            }
            else
            {
                ApplyGravity = true;
                _timeToInflate = TotalTimeToInflate;
            }
        }

        private void Inflate()
        {
            // The manager decides whether this inflation also spawns a second fish.
            if (_manager.CanDuplicate())
            {
                this.ChangeState("InflateDuplicate");
            } else
            {
                this.ChangeState("Inflate");
            }

            // Inflating always starts upright and motionless.
            flipVertical = false;
            Velocity.X = 0;
            Velocity.Y = 0;
        }

        /// <summary>
        /// Both bounce animations play a random squeak when they start.
        /// </summary>
        private void OnStartBounceHor() {
            SoundManager.PlaySceneSoundFX("Quica" + RNG.NextInt(1, 4), false);
            Inflated = true;
        }
        /// <summary>
        /// Bounce states keep running the full IdleBig logic, so charge, bounce and deflate timers
        /// carry on through the animation.
        /// </summary>
        private void UpdateBounceHor() {
            UpdateIdleBig();
        }
        private void OnFinishBounceHor() {
            // The flag makes the next IdleBig entry keep its timers and sub-state instead of
            // restarting the charge cycle.
            _ignoreIgleBigStart = true;
            this.ChangeState("IdleBig");
        }

        private void OnStartBounceVer() {
            SoundManager.PlaySceneSoundFX("Quica" + RNG.NextInt(1, 4), false);
            Inflated = false;
        }
        private void UpdateBounceVer() {
            UpdateIdleBig();
        }
        private void OnFinishBounceVer() {
            _ignoreIgleBigStart = true;
            this.ChangeState("IdleBig");
        }

        /// <summary>
        /// Inflated is set on every entry, before the early return, so it holds after bounces too.
        /// </summary>
        private void OnStartIdleBig() {
            Inflated = true;
            // Returning from a bounce animation consumes the flag and skips the reset below.
            if (_ignoreIgleBigStart)
            {
                _ignoreIgleBigStart = false;
                return;
            }
            // A fresh entry resets the deflate countdown, floats without gravity, and starts
            // aiming.
            _timeToDesinflate = TotalTimeToDesinflate;
            _markToDesinflate = false;
            ApplyGravity = false;
            SetIdleBigState(IdleBigActions.PreparingToCharge);
        }
        /// <summary>
        /// The sub-state machine moves first, then leaving the water may mark a deflate, and the
        /// deflate countdown runs last.
        /// </summary>
        private void UpdateIdleBig()
        {
            UpdateIdleBigStateMachine();
            VerifyOutOfWater();
            UpdateDesinflate();
        }

        private void VerifyOutOfWater()
        {
            if (!this.OnWater)
            {
                // The manager decides whether this fish may shrink back out of water; if it may
                // not, it turns into the gravity-bound dry form instead.
                if (_manager.BaiacuCanDeflate(this))
                {
                    // Once marked, the deflate stays pending until IdleBig is re-entered fresh;
                    // the fish also slows each frame it is out of water.
                    _markToDesinflate = true;
                    Velocity = Velocity.StepTowards(Vector2.Zero, 0.1f);
                } else
                {
                    this.ChangeState("IdleBigDry");
                }
            }
        }

        private void UpdateDesinflate()
        {
            if (!_markToDesinflate)
            {
                return;
            }
            // Post-decrement from 40 means Deflate starts on the 41st frame after marking.
            if (_timeToDesinflate-- == 0)
            {
                Desinflate();
            }
        }

        /// <summary>
        /// Deflation starts motionless and facing the hero.
        /// </summary>
        private void Desinflate()
        {
            Velocity = Vector2.Zero;
            this.flipHorizontal = this.Position.X < _hero.Position.X;
            this.ChangeState("Deflate");
        }
        /// <summary>
        /// Runs the old sub-state's End hook and then the new one's Start hook; a Start hook may
        /// switch again, as StartCharge does, and the assignment happens first so the nested call
        /// ends the right sub-state.
        /// </summary>
        private void SetIdleBigState(IdleBigActions state)
        {
            switch (currentIdleBigState)
            {
                case IdleBigActions.PreparingToCharge: EndPreparingToCharge(); break;
                case IdleBigActions.Charge: EndCharge(); break;
                case IdleBigActions.Bouncing: EndBouncing(); break;
                case IdleBigActions.Stoping: EndStoping(); break;
            }
            currentIdleBigState = state;
            switch (currentIdleBigState)
            {
                case IdleBigActions.PreparingToCharge: StartPreparingToCharge(); break;
                case IdleBigActions.Charge: StartCharge(); break;
                case IdleBigActions.Bouncing: StartBouncing(); break;
                case IdleBigActions.Stoping: StartStoping(); break;
            }
        }

        private void UpdateIdleBigStateMachine()
        {
            switch (currentIdleBigState)
            {
                case IdleBigActions.PreparingToCharge: UpdatePreparingToCharge(); break;
                case IdleBigActions.Charge: UpdateCharge(); break;
                case IdleBigActions.Bouncing: UpdateBouncing(); break;
                case IdleBigActions.Stoping: UpdateStoping(); break;
            }
        }

        #region idleBig
        private void StartPreparingToCharge()
        {
            // Waits 110 frames plus a random offset drawn with bounds -30 and 30, so roughly 80 to
            // 140 frames.
            _prepareChargeTime = TotalPrepareChargeTime + RNG.NextInt(-30, PrepareChargeTimeVariation);
            _rotationVelocity = 0;
            Velocity = Vector2.Zero;
            if(_otherBoss != null)
            {
                // With a second fish set, 70% of charges aim at the hero and the rest at the other
                // fish.
                this._chargeTarget = RNG.NextBool(0.7f) ? (Object2D) _hero : _otherBoss;
            } else
            {
                this._chargeTarget = _hero;
            }
        }

        private void UpdatePreparingToCharge()
        {
            // Keeps aiming at the target each frame until the charge fires; the extra 90° sets the
            // aim relative to the sprite's orientation.
            _rotation = (float)Math.Atan2(_chargeTarget.Position.Y - Position.Y, _chargeTarget.Position.X - Position.X);
            _rotation += MathHelper.ToRadians(90);
            // Post-decrement, so a 110-frame wait switches on the 111th update.
            if (_prepareChargeTime-- == 0)
            {
                SetIdleBigState(IdleBigActions.Charge);
            }
        }
        private void EndPreparingToCharge() { }

        private void StartCharge()
        {
            // The charge velocity is taken from the final aim angle through sine and cosine and
            // scaled by ChargeVelocity.
            Velocity = new Vector2((float)Math.Sin(_rotation + (float)Math.PI / 2), (float)Math.Cos(_rotation + (float)Math.PI / 2)) * ChargeVelocity;
            // Spin direction is random, at 12 degrees per frame.
            _rotationVelocity = RNG.NextBool(0.5f) ? ChargeRotationVelocity : -ChargeRotationVelocity;
            // Charge lasts no frames: it sets the launch velocity and hands over to Bouncing at
            // once.
            SetIdleBigState(IdleBigActions.Bouncing);
        }

        private void UpdateCharge()
        {

        }

        private void EndCharge() { }
        private void StartBouncing()
        {
            // Drag is set to 1 while bouncing so the charge speed is not worn down; EndBouncing
            // restores 0.98.
            this.WaterDragCoefficient = 1f;
            _bouncingDuration = TotalBouncingDuration;
        }

        private void UpdateBouncing()
        {
            VerifyBigIdleBounceOnWall();
            VerifyBigIdleBounceOnCealingAndFloor();

            // Pre-decrement from 400 means the fish starts stopping on the 400th bouncing frame.
            if (--_bouncingDuration == 0)
            {
                SetIdleBigState(IdleBigActions.Stoping);
            }

            // Each frame has a 20% chance to emit a small bubble burst within 10 px of the centre
            // onto particle layer 2.
            if(RNG.NextFloat() < 0.2f)
            {
                WaterBubbles waterBubbles = new WaterBubbles(this._movableWater, 5);
                waterBubbles.position = this.Position + RNG.NextVector2(-10,10,-10,10);
                Sandbox.Self.particleLayers[2].AddSimpleParticle(waterBubbles);
            }
        }

        private void VerifyBigIdleBounceOnWall()
        {
            // Uses the same 2 px edge probe as the small form; on contact horizontal speed is
            // reflected and a random bounce animation plays.
            var point = (Velocity.X <= 0) ? new Point(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y) : new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y);
            if (Sandbox.Self.PointCast(point))
            {

                Position.X += (Velocity.X <= 0) ? -5 : 5;
                Velocity.X = -Velocity.X;
                ChangeState(RNG.NextBool(0.5f) ? "BounceHor" : "BounceVer");
            }
        }

        private void VerifyBigIdleBounceOnCealingAndFloor()
        {
            // Vertical counterpart of the wall check: probes above when rising or still, below
            // when falling, and reflects vertical speed.
            var point = (Velocity.Y <= 0) ? new Point(this.collisionBounds.Center.X, this.collisionBounds.Top - 2) : new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom + 2);
            if (Sandbox.Self.PointCast(point))
            {

                Position.Y += (Velocity.Y <= 0) ? -5 : 5;
                Velocity.Y = -Velocity.Y;
                ChangeState(RNG.NextBool(0.5f) ? "BounceHor" : "BounceVer");
            }
        }

        private void EndBouncing()
        {
            this.WaterDragCoefficient = 0.98f;
        }

        private void StartStoping() { }
        /// <summary>
        /// Sheds 0.05 of speed and 0.01 of spin per frame; this sub-state has no exit of its own,
        /// so it lasts until the fish leaves the water or bounces.
        /// </summary>
        private void UpdateStoping()
        {
            Velocity = Velocity.StepTowards(Vector2.Zero, 0.05f);
            _rotationVelocity = _rotationVelocity.StepTowards(0, 0.01f);
        }
        private void EndStoping() { }

        #endregion
        /// <summary>
        /// The dry bounce states mirror the wet ones: a squeak on start, IdleBigDry logic while
        /// playing, and a return that keeps the dry timers.
        /// </summary>
        private void OnStartBounceHorDry() {
            SoundManager.PlaySceneSoundFX("Quica" + RNG.NextInt(1, 4), false);
            Inflated = true;
        }
            private void UpdateBounceHorDry() { 
                UpdateIdleBigDry(); 
            }
        private void OnFinishBounceHorDry() {
            // Makes the next IdleBigDry entry skip its reset, so the water countdown and gravity
            // set-up carry on.
            _ignoreIgleBigDryStart = true;
            this.ChangeState("IdleBigDry");
        }

        private void OnStartBounceVerDry() {
            SoundManager.PlaySceneSoundFX("Quica" + RNG.NextInt(1, 4), false);
            Inflated = true;
            
        }
            private void UpdateBounceVerDry() {
                 UpdateIdleBigDry();
            }
        private void OnFinishBounceVerDry() {
            _ignoreIgleBigDryStart = true;
            this.ChangeState("IdleBigDry");
        }

        /// <summary>
        /// Entering the dry form always turns on the angry look, including on returns from dry
        /// bounces.
        /// </summary>
        private void OnStartIdleBigDry() {
            Inflated = true;
            IsPissed = true;

            if (_ignoreIgleBigDryStart)
            {
                _ignoreIgleBigDryStart = false;
                return;
            }
            _rotationVelocity = 0;
            // C# float remainder keeps the sign, so rotation lands in (-π, π) before
            // AdjustRotation eases it to 0 or π.
            this.Rotation %= (float)Math.PI;
            this.ApplyGravity = true;
            // Gravity returns and the countdown to reinflate in water restarts.
            _timeToInflateDry = TotalTimeToInflate;
        }
        /// <summary>
        /// Rotation is eased first, then wall and floor bounces, sword hits and the water check may
        /// each change velocity or state.
        /// </summary>
        private void UpdateIdleBigDry()
        {
            AdjustRotation();
            VerifyDryBounceOnWall();
            VerifyDryBounceOnGroundAndCealing();
            VerifyBounceBySwordDry();
            VerifyOnWaterDry();
        }

        private void VerifyDryBounceOnWall()
        {
            var point = (Velocity.X <= 0) ? new Point(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y) : new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y);
            if (Sandbox.Self.PointCast(point))
            {
                var originalVerticalVelocity = Velocity.Y;
                Velocity.X *= -1;
                // Normalising and rescaling keeps direction but resets speed: (3, 4) flips to (-3,
                // 4), normalises to (-0.6, 0.8), and with a factor of 5 becomes (-3, 3.2).
                Velocity.Normalize();
                Velocity.X *= RNG.NextFloat(4, 6);
                Velocity.Y *= Math.Abs(originalVerticalVelocity);
                // Each wall hit restarts the horizontal dry bounce animation.
                this.ChangeState("BounceHorDry");
            }
        }
        
        private void VerifyDryBounceOnGroundAndCealing()
        {
            // Zero vertical speed probes below, unlike the wet version, so a resting fish counts
            // as touching the floor.
            var point = (Velocity.Y < 0) ? new Point(this.collisionBounds.Center.X, this.collisionBounds.Top - 2) : new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom + 2);
            if (Sandbox.Self.PointCast(point))
            {
                // Hitting a ceiling simply reflects vertical speed without a new animation.
                if(Velocity.Y <= 0)
                {
                    Velocity.Y = -Velocity.Y;
                } else
                {     
                    this.ChangeState("BounceVerDry");
                    Velocity.Normalize();
                    // A near-vertical landing gets a minimum sideways push of ±0.5 before scaling,
                    // so (0.3, 4) normalises to about (0.07, 1), becomes 0.5, and with a factor of
                    // 4 leaves at 2.
                    if(Velocity.X >= 0 && Velocity.X < 1)
                    {
                        Velocity.X = 0.5f;
                    } else if (Velocity.X < 0 && Velocity.X > -1)
                    {
                        Velocity.X = -0.5f;
                    }
                    Velocity.X *= RNG.NextFloat(3, 6);
                    // Each floor hit launches upward at a fresh random 9–11, whatever the landing
                    // speed.
                    Velocity.Y = RNG.NextFloat(-11, -9);
                    // Inside any deadzone the sideways direction is forced toward the arena
                    // centre, so a fish right of centre moving right is turned left.
                    foreach (var rect in _deadzones)
                    {
                        if (rect.Contains(Position.ToPoint()))
                        {
                            bool isArenaOnRight = this.Position.X - _arena.Center.X > 0;
                            if (isArenaOnRight && Velocity.X > 0)
                            {
                                Velocity.X *= -1;
                            } else if (!isArenaOnRight && Velocity.X < 0)
                            {
                                Velocity.X *= -1;
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Set by the dry bounce finish callbacks and consumed by OnStartIdleBigDry.
        /// </summary>
        private bool _ignoreIgleBigDryStart = false;

        private void AdjustRotation()
        {
            // Eases the body rotation by 0.01 radian per frame toward whichever of 0 or π is
            // nearer, so the fish settles upright or upside down.
            if(MathHelper.Distance(this.Rotation, 0) < MathHelper.Distance(this.Rotation, (float)Math.PI))
            {
                this.Rotation = Rotation.StepTowards(0, 0.01f);
            }
            else
            {
                this.Rotation = Rotation.StepTowards((float)Math.PI, 0.01f);
            }
        }

        /// <summary>
        /// Same exact-10 invulTime gate as the wet sword bounce, but the fish is pushed straight
        /// away from the hero's position with its speed unchanged.
        /// </summary>
        private void VerifyBounceBySwordDry()
        {
            if (this.invulTime != 10)
            {
                return;
            }

            foreach (var rectangle in this._hero.swordBounds)
            {
                if (rectangle.Intersects(this.collisionBounds))
                {
                    var bounceVelocity = this.Position - this._hero.Position;
                    bounceVelocity.Normalize();
                    var previousVelocity = Velocity.Length();
                 
                    this.Velocity = bounceVelocity * previousVelocity;
                }
            }
        }
        /// <summary>
        /// Counts consecutive water frames in the dry form; shares the 40-frame total with the
        /// small form's inflate timer.
        /// </summary>
        private int _timeToInflateDry;
        private void VerifyOnWaterDry()
        {
            if (OnWater)
            {
                ApplyGravity = false;
                Velocity = Velocity.StepTowards(Vector2.Zero, 0.1f);
                this.flipHorizontal = this.Position.X < _hero.Position.X;
                // Pre-decrement, so the fish reinflates on the 40th consecutive water frame.
                if (--_timeToInflateDry == 0)
                {
                    this.ChangeState("IdleBig");
                }
                // Touching water clears the angry flag each frame, so the red tint fades while
                // submerged even before reinflating.
                this.IsPissed = false;
                return;
            }
            ApplyGravity = true;
            _timeToInflateDry = TotalTimeToInflate;
        }

        private void OnStartInflate() {
            SoundManager.PlaySceneSoundFX("Powerup", false);
            Inflated = true;
        }
            private void UpdateInflate() { }
        /// <summary>
        /// Inflation always ends in a fresh IdleBig entry, which restarts the charge cycle.
        /// </summary>
        private void OnFinishInflate() {
            this.ChangeState("IdleBig");
        }

        /// <summary>
        /// Gravity is off during the shrink animation and comes back only when it finishes.
        /// </summary>
        private void OnStartDeflate() {
            SoundManager.PlaySceneSoundFX("Powerdown", false);
            Inflated = false;
            this.ApplyGravity = false;
        }
            private void UpdateDeflate() { }
        /// <summary>
        /// Returns to the small form, whose start callback restarts the inflate countdown.
        /// </summary>
        private void OnFinishDeflate() {
            this.ChangeState("IdleMini");
            this.ApplyGravity = true;
        }
        /// <summary>
        /// The death animation plays motionless at normal speed with gravity off.
        /// </summary>
        private void OnStartMorte()
        {
            animation.Speed = 1f;
            Inflated = false;
            ApplyGravity = false;
            Velocity = Vector2.Zero;
        }
        private void UpdateMorte() { }
        private void OnFinishMorte() {
            animation.Speed = 1;
            this.ChangeState("Dead");
            // Leaving the death animation grants achievement 12 and drops into Dead, where gravity
            // returns.
            AchievementSystem.Achieve(12);
        }
        private void OnStartDead()
        {
            Inflated = false;
            ApplyGravity = true;
        }
        private void UpdateDead() { }
        private void OnFinishDead() { }

        private void OnStartInflateDuplicate()
        {
            Inflated = true;
            this.Rotation = 0;
            // Only the first fish to inflate this way spawns a copy; both are flagged so neither
            // spawns again.
            if(!Duplicate)
            {
                Duplicate = true;
                BaiacuBoss otherBaiacu = new BaiacuBoss();
                otherBaiacu.Position = this.Position;
                otherBaiacu.name = "Baiacool";
                otherBaiacu.ApplyGravity = false;
                otherBaiacu.Initialize();
                // The flag is set before the copy's own ChangeState below, so its InflateDuplicate
                // start callback skips spawning.
                otherBaiacu.Duplicate = true;
                // The manager is told about the copy before it enters the scene, so its checks see
                // both fish.
                _manager.SetBaiacool(otherBaiacu);
                otherBaiacu.ChangeState("InflateDuplicate");
                Sandbox.Self.AddObject(otherBaiacu);

            }
        }
        private void UpdateInflateDuplicate()
        {
            // Moves right if the other fish is named "Baiazul", otherwise left, including when the
            // manager returns no other fish.
            var xDirection = _manager.GetOtherBaiacu(this)?.name == "Baiazul" ? 0.5f : -0.5f;
            // The animation's "duplicate" variable scales the slide each frame, so the two fish
            // drift apart in step with the animation.
            this.Position.X += xDirection * this.animation.FrameData.AnimationVars["duplicate"].FloatValue;
        }
        private void OnFinishInflateDuplicate() {
            this.ChangeState("IdleBig");
         }

        /// <summary>
        /// Replaces the base state switch so every state change also plays the animation of the
        /// same name unless told not to.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            this.currentState = this.states[state];
            if (changeAnimation)
            {
                this.animation.Play(state);
            }
            // Marks the change so per-frame logic can tell a state was just entered.
            this.stateChanged = true;
        }

        /// <summary>
        /// Reports the base kill flag; Draw stops rendering once it is set.
        /// </summary>
        public bool IsDead()
        {
            return kill;
        }
       
        /// <summary>
        /// Also syncs the animator position so the animation-driven bounds match the current frame.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.Position = Position;
            if (animation.FrameData == null) 
                return;
     
            
            // Any state whose name contains "IdleBig" or "Bounce" uses a fixed 40×40 box centred
            // on the position, so spin does not reshape the hitbox; other states read the
            // animation's "collision_bound" rectangle.
            var dontMoveBack = currentState.name.Contains("IdleBig") || currentState.name.Contains("Bounce"); 
            if (dontMoveBack)
            {
                collisionBounds = new Rectangle((int)Position.X - 20, (int)Position.Y - 20, 40, 40);
            }
            else
            {
                collisionBounds = animation.GetRectangle("collision_bound");
            }
            
        }

        public override void Update(GameTime gameTime)
        {
            animation.Position = Position;
            // Advances the animation by whole milliseconds of elapsed time, which also fires the
            // start and finish callbacks that drive state changes.
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);
            VerifyHurtHero();
            VerifyIsPissed();
            // Contact damage and tint are handled before the base update; rotation is applied
            // after it so the animator shows this frame's spin.
            base.Update(gameTime);
            VerifyAnimationRotation();
            // Feeds the 60-frame gate in BounceOnBaiacu.
            baiacuHitCounter++;
            // A fish that ends up outside the arena is placed at a random X inside it, 20 px below
            // the arena top.
            if (!_arena.Contains(Position.ToPoint()))
            {
                Position = RNG.NextVector2(_arena);
                Position.Y = _arena.Top + 20;
            }            
        }

        private void VerifyAnimationRotation()
        {
            // _rotationVelocity is in degrees per frame; the animator receives the accumulated
            // angle in radians.
            _rotation += MathHelper.ToRadians(this._rotationVelocity);
            this.animation.Rotation = _rotation;
        }

        private void VerifyIsPissed()
        {
            if (IsPissed)
            {
                // The angry tint builds at 0.01 per frame up to 0.7, about 70 frames from zero,
                // and fades back at the same rate; angry fish animate 30% faster.
                _colorizeFactor = _colorizeFactor.StepTowards(0.7f, 0.01f);
                animation.Speed = 1.3f;
            }
            else
            {
                _colorizeFactor = _colorizeFactor.StepTowards(0f, 0.01f);
                animation.Speed = 1f;
            }
        }
        /// <summary>
        /// Prints the integer, float and string views of an animation variable to the console,
        /// doing nothing if the current frame lacks it.
        /// </summary>
        private void DebugAnimationVar(string varName)
        {
            if (!animation.FrameData.AnimationVars.ContainsKey(varName)) { return; }
            Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}", varName, animation.FrameData.AnimationVars[varName].IntValue, animation.FrameData.AnimationVars[varName].FloatValue, animation.FrameData.AnimationVars[varName].StringValue);
        }

        /// <summary>
        /// Fish-to-fish contact is handled here before the base collision handling runs.
        /// </summary>
        public override void OnCollide(Object2D otherObject) {
            if(otherObject is BaiacuBoss)
            {
                BounceOnBaiacu(otherObject as BaiacuBoss);
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Reused every frame and cleared at the start of each Draw, so the effect list is not
        /// reallocated per frame.
        /// </summary>
        private readonly List<Effect> _effectList = new List<Effect>();
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.kill)
                return;

            // On the ground the position is snapped to a whole pixel, which changes the stored
            // position, not just the drawn one.
            if (OnGround) { Position.Y = (int)Position.Y; }
            animation.Position = Position;


            _effectList.Clear();

            // The red-skin effect blends by the current colorize factor and brightens with it: at
            // 0.7 brightness is 1.35.
            if (IsPissed)
            {
                this._effectFactor.SetValue(_colorizeFactor);
                this._effectAddedBrightness.SetValue(1 + 0.5f * _colorizeFactor);
                this._effectList.Add(this._redSkin);
            }

            // tintTimer is set to 5 on each damaging hit, and the white tint is added while it is
            // positive.
            if (this.tintTimer > 0)
            {
                this._tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }

            // All collected effects are applied together in one shaded draw; with an empty list
            // the animation is drawn plainly.
            animation.DrawShaded(_effectList, spriteBatch, Color.White);
            
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Red * 0.5f);
                spriteBatch.DrawRectangle(this.collisionBounds, Color.LightSeaGreen * 0.8f);
                spriteBatch.DrawRectangle(new Rectangle(Position.intX(), Position.intY(), 2, 2), Color.Red * 0.8f);
            }
        }

        /// <summary>
        /// Returns true only when the base Hurt does; during invulnerability or an "inInvul" frame
        /// the hit is refused.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
            {
                return false;
            }
            else
            {
                // Animation frames whose "inInvul" variable is the string "1" block damage but
                // still start invulnerability, so the sword-bounce gate on invulTime can still
                // fire.
                if(animation.FrameData.AnimationVars.ContainsKey("inInvul") && animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
                {
                    this.invulTime = invulTime;
                    return false;
                } else {
                    // Every damaging hit is reported to the manager before the base Hurt applies
                    // it.
                    _manager.Damage();
                    this.invulTime = invulTime;
                    tintTimer = 5;
                    return base.Hurt(damage, invulTime);
                }
            }
            
            
        }        

        /// <summary>
        /// Starts above 60 so the first fish-to-fish contact already passes the gate.
        /// </summary>
        private int baiacuHitCounter = 100;
        private void VerifyHurtHero()
        {            
            // The hurt area comes from the animation frame; the hero is hit when the hero's
            // position point is inside it.
            _hurtBounds = animation.GetRectangle("hurt");
            if (_hurtBounds.Contains(_hero.Position.ToPoint()))
            {
                var direction = 1f;
                // Always deals 4 damage with direction 1.
                var hit = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, direction);
                if(hit)
                {
                    // Any successful hit on the hero clears the shared achievement flag for the
                    // fight.
                    BaiacuManager.CanRecieveAchievement = false;
                }
            }
        }

        /// <summary>
        /// This enemy never drops anything.
        /// </summary>
        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        /// <summary>
        /// Sub-states of the inflated form, cycled by SetIdleBigState: aim, launch, bounce, then
        /// slow down.
        /// </summary>
        private enum IdleBigActions
        {
            PreparingToCharge,
            Charge,
            Bouncing,
            Stoping
        }

        #region constants
        /// <summary>
        /// Timings are counted in Update frames, not seconds.
        /// </summary>
        private const int TotalTimeToInflate = 40;
        private const int TotalTimeToDesinflate = 40;
        private const float ChargeVelocity = 7f;
        /// <summary>
        /// Degrees per frame, converted to radians in VerifyAnimationRotation.
        /// </summary>
        private const float ChargeRotationVelocity = 12;
        private const int TotalBouncingDuration = 400;
        private const int TotalPrepareChargeTime = 110;
        private const int PrepareChargeTimeVariation = 30;
        #endregion

        #region fields
        /// <summary>
        /// Public so other code can tell whether this fish is currently inflated.
        /// </summary>
        public bool Inflated = false;
        private ShadedMonoGameAnimator animation;
        /// <summary>
        /// Spin in degrees per frame, added to _rotation each Update.
        /// </summary>
        private float _rotationVelocity;
        private Rectangle _horizontalLimits;
        private int _timeToInflate;
        private int _timeToDesinflate;
        private bool _markToDesinflate = false;
        /// <summary>
        /// Keeps its value across IdleBig exits, so the End hook of whatever sub-state was last
        /// active runs on the next fresh entry.
        /// </summary>
        private IdleBigActions currentIdleBigState = IdleBigActions.PreparingToCharge;
        private int _prepareChargeTime = 0;
        private Object2D _chargeTarget;
        private float _dryVelocity = 10;
        private int _bouncingDuration = 0;
        private Rectangle _hurtBounds;
        private Rectangle _arena;
        private List<Rectangle> _deadzones;

        private MovableWaterArea _movableWater;
        private bool _ignoreIgleBigStart = false;
        private BaiacuManager _manager;

        /// <summary>
        /// When non-null, becomes the target for about 30% of charges.
        /// </summary>
        public BaiacuBoss _otherBoss = null;
        /// <summary>
        /// Once true, this fish never spawns another copy.
        /// </summary>
        public bool Duplicate = false;

        private EffectParameter _tintEffectColor;

        private Hero _hero;
        /// <summary>
        /// Drives the red shader and the faster animation; set on entering the dry form and cleared
        /// in water.
        /// </summary>
        public bool IsPissed = false;

        private Effect _redSkin;
        /// <summary>
        /// Assigned once in the constructor from the red-skin effect and reused by Draw.
        /// </summary>
        private readonly EffectParameter _effectFactor;
        private readonly EffectParameter _effectAddedBrightness;
        /// <summary>
        /// Current strength of the angry tint, moved 0.01 per frame by VerifyIsPissed.
        /// </summary>
        private float _colorizeFactor = 0.0f;
        public float MAXHP;
        #endregion properties
    }
}

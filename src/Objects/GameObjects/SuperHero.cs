/*
 * A flying hero for a forward-scrolling stage. It carries the real Hero along, hidden at its own
 * position, moves under player input inside the camera view, and is pushed forward by a
 * CameraDummy whose speed grows over time. Behaviour is a small state machine whose state names
 * double as animation names, each with its own update method, and ChangeState switches both
 * together. Hurt lowers the shared Hero's HP. The looping power, barrier and meteor sounds start
 * in the constructor and are paused or resumed later. Speed streak and meteor particles ahead of
 * the camera, plus a fading trail of copied frames, make up the visuals.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using static MelneTia.Core.KeyAction;

namespace MelneTia.Objects.GameObjects
{
    class SuperHero : AnimatedDynamicObject
    {
        TextureReader txReader;
        private Dictionary<string, Hero.HeroState> states = new Dictionary<string, Hero.HeroState>();
        private Hero.HeroState currentState;
        private bool introFinished = false;
        /// <summary>
        /// Looked up once at construction. While its value is true, the horizontal clamp only keeps
        /// the object from passing the left edge of the view.
        /// </summary>
        private Switch onCutscene = SwitchManager.local.GetSwitch("CutScene81EntraNoBuraco");

        public bool isDefending;
        public bool controllingDummy = true;
        public bool generateMeteors = true;
        public bool enableLockHero = true;
        public bool generateSpeedStreak = true;
        int invulTime = 0;
        int pCounter = 0;
        float screenSpeed = 0f;
        public CameraDummy dummy;
        float moveSpeed = 4f;
        public bool cutscene73 = false;
        public FMOD.Channel barrierSound;
        public FMOD.Channel powerSound;
        public FMOD.Channel meteorBG;

        public bool enableClamping;
        public SuperHero(bool cutscene73, bool enableClamping = true) : base(null,null)
        {
            // On this stage a non-zero checkpoint marks the instance for removal, and Update then
            // returns early for it.
            if(Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 2 && Sandbox.Self.checkPoint != 0)
            {
                kill = true;
            }
            this.enableClamping = enableClamping;
            this.cutscene73 = cutscene73;
            var skin = SkinManager.GetCurrentSkin();
            animation = new Core.Animation(skin.MainTexture);
            txReader = skin.TextureReader();
            animation.AddAnimationC("super_heroi_frente", txReader.GetTxCoords("super_heroi_frente"),3, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("super_heroi_baixo", txReader.GetTxCoords("super_heroi_baixo"), 3, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("super_heroi_cima", txReader.GetTxCoords("super_heroi_cima"), 3, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("super_heroi_apanhando", txReader.GetTxCoords("super_heroi_apanhando"), 3, 6, Core.Animation.LoopType.FixedLastFrame);
            animation.AddAnimationC("super_heroi_defesa", txReader.GetTxCoords("super_heroi_escudo"), 4, 6, Core.Animation.LoopType.InfiniteLoop);
            // The cutscene animation reuses the super_heroi_cima frames.
            animation.AddAnimationC("super_heroi_cutscene", txReader.GetTxCoords("super_heroi_cima"), 3, 6, Core.Animation.LoopType.InfiniteLoop);

            // State names must match animation names exactly, because ChangeState passes the same
            // key to the states dictionary and to SetAnimation. An unknown name throws from the
            // dictionary lookup.
            AddState("super_heroi_cutscene", delegate () { return; });
            AddState("super_heroi_frente", UpdateMove);
            AddState("super_heroi_baixo", UpdateMove);
            AddState("super_heroi_cima", UpdateMove);
            AddState("super_heroi_apanhando", UpdateHurt);
            AddState("super_heroi_defesa", UpdateDefend);

            if(!cutscene73)
            {
                ChangeState("super_heroi_frente");
            }
            else
            {
                ChangeState("super_heroi_cutscene");
            }

            this.ApplyGravity = false;
            SoundManager.CreateSound("Heroi poder", @"Content/Sound/Level 8/Ato 1/Heroi poder.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Heroi Defesa especial", @"Content/Sound/Level 8/Ato 1/Heroi Defesa especial.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.CreateSound("Heroi Defesa especial start", @"Content/Sound/Level 8/Ato 1/Heroi Defesa especial start.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Meteoros passando", @"Content/Sound/Level 8/Ato 1/Meteoros passando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            for (int i = 1; i <= 28; i++)
            {
                SoundManager.CreateSound("Meteoro " + i.ToString(), @"Content/Sound/Level 8/Ato 1/Meteoro "+i.ToString()+".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            }
            // The three looping channels start here. powerSound is unpaused in Initialize and
            // meteorBG on the first Update. barrierSound is paused on every update outside the
            // defend state.
            barrierSound = SoundManager.PlaySceneSoundFX("Heroi Defesa especial", true);
            barrierSound.setVolume(0.55f);
            powerSound = SoundManager.PlaySceneSoundFX("Heroi poder", true);
            powerSound.setVolume(0.55f);
            meteorBG = SoundManager.PlaySceneSoundFX("Meteoros passando", true);
            meteorBG.setVolume(0.6f);
        }

        bool started = false;
        public override void Initialize()
        {
            powerSound.setPaused(false);
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Instances marked for removal in the constructor do nothing, including the hero lock
            // below.
            if (this.kill)
            {
                return;
            }

            if(!started)
            {
                started = true;
                meteorBG.setPaused(false);
            }

            if(invulTime > 0)
            {
                invulTime--;
            }
            pCounter++;

            // A trail copy is spawned on every fourth update.
            if(pCounter == 4)
            {
                pCounter = 0;
                GenerateTrail();
            }

            // While the Hero exists and is alive, cutscene73 is false and enableLockHero is set,
            // the Hero is pinned to this position each update. It is also hidden, freed from solid
            // collisions and gravity, and its velocity is cleared, so only this object moves.
            if(Sandbox.Self.hero != null && Sandbox.Self.hero.currentHP > 0 && !cutscene73 && enableLockHero)
            {
                Sandbox.Self.hero.Position = this.Position;
                Sandbox.Self.hero.LockHero();
                Sandbox.Self.hero.visible = false;
                Sandbox.Self.hero.collidesWithSolid = false;
                Sandbox.Self.hero.heroInMinecart = true;
                Sandbox.Self.hero.Position = this.Position;
                Sandbox.Self.hero.Velocity = Vector2.Zero;
                Sandbox.Self.hero.ApplyGravity = false;
            }

            currentState.Update();
            if (!cutscene73)
            {
                if (introFinished && dummy != null && controllingDummy)
                {
                    // Forward drift is dummy.speed minus 1 per update. The dummy's speed grows by
                    // 1/1900 per update while below 6, so each extra unit of speed takes 1900
                    // updates. Past X 25936 the speed jumps to 10.
                    this.Position.X += dummy.speed - 1;
                    if (dummy.speed < 6)
                    {
                        dummy.speed += (1f/1900);
                    }
                    if(Position.X > 25936)
                    {
                        dummy.speed = 10f;
                    }
                    dummy.Position.Y = this.Position.Y;
                }

                var bounds = Sandbox.Self.camera.GetCameraBounds();
                // Inflate(-24, -32) shrinks the view by 24 on each side horizontally and 32 on
                // each side vertically. A 640 by 360 view at the origin gives a clamp box from
                // (24, 32) to (616, 328).
                bounds.Inflate(-24, -32);
                if (introFinished && Sandbox.Self.hero.currentHP > 0 && !onCutscene.value && enableClamping)
                {
                    // Full clamping needs the intro to be finished and the Hero to be alive, so
                    // after death this branch stops holding the object in view.
                    Position = Vector2.Clamp(Position, bounds.Location.ToVector2(), new Vector2(bounds.Right, bounds.Bottom));
                }
                else if (onCutscene.value && enableClamping)
                {
                    Position.Y = MathHelper.Clamp(Position.Y, bounds.Location.ToVector2().Y, new Vector2(bounds.Right, bounds.Bottom).Y);
                    Position.X = MathHelper.Clamp(Position.X, bounds.Location.ToVector2().X, Int32.MaxValue);
                }

                GenerateParticles();
            }
            // Evaluated after currentState.Update, so a state change made this update takes effect
            // at once. The barrier loop is audible only in the defend state.
            barrierSound.setPaused(currentState.name != "super_heroi_defesa");
            base.Update(gameTime);
        }

        private void GenerateParticles()
        {
            var bounds = Sandbox.Self.camera.GetCameraBounds();
            // Speed streaks appear on about half of all updates and meteors on about 1.5%, both 80
            // pixels past the camera's right edge at a random height. Streaks move left fast,
            // while meteor X speed is drawn between -3 and 1.
            if(generateSpeedStreak && RNG.NextBool(0.5f))
            {
                Vector2 pos = new Vector2(bounds.Right + 80, RNG.NextFloat(bounds.Top, bounds.Bottom));
                Particle speedStreak = new Particle(Loader.LoadTexture("Particles/speedstreak", Loader.ContentGroup.LEVEL), pos);
                speedStreak.velocity.X = RNG.NextFloat(-20, -12);
                speedStreak.alpha = 5;
                speedStreak.alphaDecay = 0.1f;
                Sandbox.Self.particleLayers[RNG.NextInt(1,5)].AddSimpleParticle(speedStreak);
            }

            if(generateMeteors && RNG.NextBool(0.015f))
            {
                Vector2 pos = new Vector2(bounds.Right + 80, RNG.NextFloat(bounds.Top, bounds.Bottom));
                Particle meteor = new Particle(Loader.LoadTexture("Particles/small_meteor"+RNG.NextInt(1,3).ToString(), Loader.ContentGroup.LEVEL), pos);
                meteor.velocity.X = RNG.NextFloat(-3, 1);
                meteor.alpha = 50;
                meteor.alphaDecay = 0.1f;
                meteor.angle = RNG.NextFloat(0, 3.14f);
                Sandbox.Self.particleLayers[1].AddSimpleParticle(meteor);
            }
        }

        private void UpdateMove()
        {
            isDefending = false;
            // The intro flies right 3 pixels per update without input. Starting from X 0, it
            // passes 80 after 27 updates and then creates the CameraDummy that the forward drift
            // depends on.
            if (!introFinished)
            {
                Position.X += 3;
                if (Position.X > 80)
                {
                    introFinished = true;
                    dummy = new CameraDummy();
                    Sandbox.Self.AddObject(dummy);
                }
                return;
            }
            if (Controller.KeyDown(Command.UP))
            {
                ChangeState("super_heroi_cima");
                Position.Y -= moveSpeed;
            }
            if (Controller.KeyDown(Command.DOWN))
            {
                ChangeState("super_heroi_baixo");
                Position.Y += moveSpeed;
            }
            if (Controller.KeyDown(Command.RIGHT))
            {
                ChangeState("super_heroi_frente");
                Position.X += moveSpeed;
            }
            if (Controller.KeyDown(Command.LEFT))
            {
                ChangeState("super_heroi_frente");
                Position.X -= moveSpeed;
            }

            // Without vertical input the sprite returns to the forward state, so the up and down
            // frames show only while those keys are held.
            if (!Controller.KeyDown(Command.UP) && !Controller.KeyDown(Command.DOWN))
            {
                ChangeState("super_heroi_frente");
            }

            // The start sound plays on the update that enters the defend state. UpdateDefend
            // handles the following updates and does not replay it.
            if(Controller.KeyDown(Command.DEFEND))
            {
                SoundManager.PlaySceneSoundFX("Heroi Defesa especial start",false).setVolume(0.5f);
                ChangeState("super_heroi_defesa");
                isDefending = true;
            }
        }


        private void UpdateHurt()
        {
            isDefending = false;
            // While the Hero is dead, the hurt state is kept. Otherwise the forward state resumes
            // once the non-looping hurt animation has finished.
            if(Sandbox.Self.hero.currentHP <= 0)
            {
                return;
            }
            else if(animation.currentAnimation.isFinished && Sandbox.Self.hero.currentHP > 0)
            {
                ChangeState("super_heroi_frente");
            }
        }

        private void UpdateDefend()
        {
            isDefending = true;
            
            // Defending moves at half speed, 2 pixels per axis per update.
            if(Controller.KeyDown(Command.UP))
            {
                Position.Y -= moveSpeed/2;
            }
            if (Controller.KeyDown(Command.DOWN))
            {
                Position.Y += moveSpeed / 2;
            }
            if (Controller.KeyDown(Command.RIGHT))
            {
                Position.X += moveSpeed / 2;
            }
            if (Controller.KeyDown(Command.LEFT))
            {
                Position.X -= moveSpeed / 2;
            }

            // Releasing the defend key returns to the forward state, which pauses the barrier loop
            // on the next Update.
            if (!Controller.KeyDown(Command.DEFEND))
            {
                ChangeState("super_heroi_frente");
                isDefending = false;
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A 20 by 38 box reaching 10 pixels either side of Position horizontally, and from 17
            // above it to 21 below it.
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 10, ExtensionMethods.intY(Position) - 17, 20, 38);
        }

        private void AddState(string name, Action updateMethod)
        {
            states.Add(name, new Hero.HeroState(name, updateMethod));
        }

        public void ChangeState(string name)
        {
            currentState = states[name];
            animation.SetAnimation(name);
        }

        public void Hurt(int damage)
        {
            // Hits during the 60-update invulnerability window are ignored. Update counts the
            // window down and Draw flickers the sprite while it lasts.
            if(invulTime > 0)
            {
                return;
            }
            invulTime = 60;
            ChangeState("super_heroi_apanhando");
            Sandbox.Self.hero.currentHP -= damage;
            SoundManager.PlaySound("hurtHero",false, ChannelGroupManager.SceneFX);
            // On death this object starts falling, and so does the Hero with a gravity multiplier
            // of 0.4. From then on, Update stops locking the Hero and stops applying the full
            // clamp.
            if(Sandbox.Self.hero.currentHP <= 0)
            {
                this.ApplyGravity = true;
                Sandbox.Self.hero.gravityMultiplier = 0.4f;
            }
        }

        public void GenerateTrail()
        {
            if(!Sandbox.Self.drawSprites)
            {
                return;
            }

            // No trail is made while the sprite is hidden or nearly transparent.
            if(!this.visible || this.alpha <= 0.1f || !animation.visible || animation.alpha <= 0.1f)
            {
                return;
            }

            Particle trail = new Particle(animation.spriteSheet, Position + new Vector2(-animation.source.Width / 2, -animation.source.Height / 2));
            trail.alphaDecay = 0.07f;
            trail.alpha = 0.7f;
            trail.sourceRectangle = animation.source;
            trail.origin = Origin;
            if (!cutscene73)
            {
                // Trails drift left at the dummy's speed, or at 2.5 before the dummy exists. That
                // drift is adjusted by the player's current horizontal input speed, which is
                // halved while defending.
                trail.velocity.X = -2.5f;
                if (dummy != null)
                {
                    trail.velocity.X = -dummy.speed;
                }

                if (Controller.KeyDown(Command.RIGHT))
                {
                    trail.velocity.X += moveSpeed * (currentState.name.Contains("defesa") ? 0.5f : 1);
                }
                if (Controller.KeyDown(Command.LEFT))
                {
                    trail.velocity.X -= moveSpeed * (currentState.name.Contains("defesa") ? 0.5f : 1);
                }
            }
            Sandbox.Self.particleLayers[1].AddSimpleParticle(trail);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if(invulTime > 0)
            {
                // The sprite dims to 0.3 on two of every four updates: for invulTime 60, 59, 58
                // and 57 the alpha is 0.3, 1, 1 and 0.3.
                animation.alpha = invulTime % 4 <= 1 ? 0.3f : 1;
            }
            else
            {
                animation.alpha = 1;
            }
            base.Draw(spriteBatch);
        }
    }
}

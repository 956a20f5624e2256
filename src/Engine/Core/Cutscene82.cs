/*
 * Holds two scripted cutscenes. The first plays a sound from a fixed point and walks and jumps the
 * hero through scheduled commands. At 5000 ms it shatters every Tubes object and releases six
 * pre-placed creatures, each with its own velocity, state and short follow-up adjustments, while a
 * color-multiply shader stays active until 10000 ms. The second drives a SuperHero: it holds
 * still, then advances 28 units per run, spawns lightning ahead and swaps back to the regular hero
 * falling under reduced gravity. Each ending restores hero settings, and the first also kills the
 * creatures.
 */
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Music;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using static MelneTia.Scenes.Sandbox;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Engine.Core
{
    class CutScene82PraQueServeEsseBotao : Cutscene
    {
        /// <summary>
        /// The first instance of each creature type in the scene; the constructor takes element
        /// [0], so every type must be present.
        /// </summary>
        MimicCut82 mimic;
        SnakeCut82 snake;
        EagleCut82 eagle;
        ArmouredSnakeCut82 snake2;
        FlyingSnakeCut82 fsnake;
        SlimeCut82 slime;

        ColorMultiplyShader sirene;

        /// <summary>
        /// Channel of the cutscene's sound effect, which starts playing 3600 ms into the file.
        /// </summary>
        FMOD.Channel fxDeMerdaDoWelberia;

        float volumeFx;

        public CutScene82PraQueServeEsseBotao(Rectangle area, string name) : base(area, name)
        {
            SoundManager.CreateSound("fxDeMerdaDoWelberia", "Content/Sound/Level 8/Ato 2/82 cut.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            fxDeMerdaDoWelberia = SoundManager.PlaySceneSoundFX("fxDeMerdaDoWelberia", false);
            fxDeMerdaDoWelberia.setPosition(3600, FMOD.TIMEUNIT.MS);


            // Stops the hero in place before the scripted commands take over.
            hero.Velocity = Vector2.Zero;
            hero.ChangeState("idle", false);
            mimic = Self.GetIObjects<MimicCut82>()[0];
            snake = Self.GetIObjects<SnakeCut82>()[0];
            eagle = Self.GetIObjects<EagleCut82>()[0];
            snake2 = Self.GetIObjects<ArmouredSnakeCut82>()[0];
            fsnake = Self.GetIObjects<FlyingSnakeCut82>()[0];
            slime = Self.GetIObjects<SlimeCut82>()[0];

            sirene = new ColorMultiplyShader();


            Self.cameraManager.horizontalState = CameraManager.HorizontalState.CENTERED;
            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 2000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 3800));

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 2000, 3750));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 3000, 4000));

            AddEvent(() => { Self.cameraManager.ShakeCamera(26, 2f, false, false); Controller.VibrateController(20, 0); }, 5000);
            // The shattering, layer moves, launch velocities and states all happen in one event,
            // at the same time as the shake above.
            AddEvent(() => {
                Self.GetObjects<Tubes>().ForEach(tubes => tubes.Shatter());
                Self.MoveObjectToLayer(mimic, 2);
                Self.MoveObjectToLayer(snake, 2);
                Self.MoveObjectToLayer(eagle, 2);
                Self.MoveObjectToLayer(snake2, 2);
                Self.MoveObjectToLayer(fsnake, 2);
                Self.MoveObjectToLayer(slime, 2);
                mimic.ChangeState("idle", true);
                mimic.ApplyGravity = true;

                snake.ApplyGravity = true;
                snake.Velocity = new Vector2(1, -2);

                eagle.Velocity = new Vector2(1.3f, 0.7f);
                eagle.ChangeState("fly", true);

                snake2.ApplyGravity = true;
                snake2.Velocity = new Vector2(1.8f, -3.2f);

                fsnake.Velocity = new Vector2(-1.3f, 0.7f);
                fsnake.ChangeState("fly", true);

                slime.Velocity = new Vector2(1, 0f);
                slime.ChangeState("walk", true);
                slime.ApplyGravity = true;
                slime.animation.flip = SpriteEffects.FlipHorizontally;

                // Added here and removed at 10000, so the shader applies only during the release.
                ShaderManager.preScalingShaders.Add(sirene);

            }, 5000);

            // For the first second the mimic runs right at 2.6 with its sprite mirrored.
            AddEvent(() => {
                mimic.Velocity.X = 2.6f;
                mimic.animation.flip = SpriteEffects.FlipHorizontally;
            }, 5000, 6000);
            // After that, each run moves the speed 10% toward -2.6, so 2.6 becomes 2.08, then
            // 1.612, and the mimic slowly reverses.
            AddEvent(() => {
                mimic.Velocity.X = MathHelper.Lerp(mimic.Velocity.X, -2.6f, 0.1f);
                mimic.animation.flip = SpriteEffects.None;
            }, 6000, 15000);

            AddEvent(() => {
                snake.ChangeState("walk", true);
                snake.Velocity.X = -1;
            }, 5600);

            // The eagle starts with a downward 0.7; subtracting 0.03 per run makes its vertical
            // speed negative after 24 runs.
            AddEvent(() => {
                eagle.Velocity.Y += -0.03f;
            }, 5000, 6000);

            AddEvent(() => {
                snake2.ChangeState("walk", true);
                snake2.Velocity.X = 1f;
            }, 5800);

            // The smaller 0.019 step needs 37 runs to cancel the same 0.7.
            AddEvent(() => {
                fsnake.Velocity.Y += -0.019f;
            }, 5000, 6000);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 9000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 9800));

            AddEvent(() => {
                ShaderManager.preScalingShaders.Remove(sirene);
            }, 10000);


            AddEvent(() => {

            }, 10300);
        }
        

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            
        }

        /// <summary>
        /// Flags every released creature for removal so none outlives the cutscene.
        /// </summary>
        public override  void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            mimic.kill = true;
            snake.kill = true;
            eagle.kill = true;
            snake2.kill = true;
            fsnake.kill = true;
            slime.kill = true;
        }
    }

    class CutScene82TomEJerry : Cutscene
    {
        /// <summary>
        /// First SuperHero in the scene; it and its dummy carry the flight until TransformHeroBack.
        /// </summary>
        SuperHero superHero;

        /// <summary>
        /// Hero's shield-upgrade flag from before the cutscene; it is forced true meanwhile and put
        /// back at the end.
        /// </summary>
        bool oldHeroShieldAvaivle;

        public CutScene82TomEJerry(Rectangle area, string name) : base(area, name)
        {
            superHero = Self.GetObjects<SuperHero>()[0];

            // Gives the super hero a new CameraDummy at speed 0 and turns off meteors, clamping
            // and speed streaks; clamping and streaks come back at 4130 ms.
            superHero.controllingDummy = false;
            superHero.dummy = new CameraDummy();
            superHero.dummy.speed = 0f;
            superHero.generateMeteors = false;
            superHero.enableClamping = false;
            superHero.generateSpeedStreak = false;
            Self.AddObject(superHero.dummy);

            oldHeroShieldAvaivle = hero.isShieldUpgradeAvaible;
            hero.isShieldUpgradeAvaible = true;
            Self.cameraManager.horizontalState = CameraManager.HorizontalState.FORWARD;
            // OnCutsceneEnd sets the tween to 0.045 afterward.
            Self.camera.tweenFactor = 0.65f;

            // Held still for the first 3000 ms, then idle until 4000, then moved 28 units per run
            // until 10000.
            AddEvent(stopHero, 0, 3000);
            AddEvent(moveHero, 4000, 10000);
            AddEvent(() => { superHero.enableClamping = true; superHero.generateSpeedStreak = true; }, 4000 + 130);
            AddEvent(AddLightning, 9750);
            AddEvent(TransformHeroBack, 10000);
            // Applies only while the hero is on the ground; the next event switches to the full
            // animation at 13714 ms (9000 + 130 + 4584).
            AddEvent(() => { if(hero.OnGround) hero.ChangeState("olhando_maos_first_frame", false); }, 9000, 9000 + 2000);
            AddEvent(() => { hero.ChangeState("olhando_maos", false); }, 9000 + 130 + 4584);
            AddEvent(() => { }, 20000);

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);


        }

        /// <summary>
        /// The speed is written here because TransformHeroBack reads the dummy's speed for the
        /// hero's launch velocity.
        /// </summary>
        private void moveHero()
        {
            superHero.dummy.speed = 28f;
            
            superHero.Position.X += superHero.dummy.speed;
        }

        /// <summary>
        /// Keeps the speed at zero, so the position change is zero.
        /// </summary>
        private void stopHero()
        {
            superHero.dummy.speed = 0f;
            superHero.Position.X += superHero.dummy.speed;
        }

        private void AddLightning()
        {
            // Strike placed 1000 units ahead of the super hero at a fixed height of 304.
            CutsceneLightning l = new CutsceneLightning(new Vector2(superHero.Position.X + 1000, 304), true, 0.4f, 4, true, false);
            Self.AddObject(l);
        }

        /// <summary>
        /// Hides and kills the super hero, stops its two sounds and hands the camera back to the
        /// hero. The hero then falls with 0.16 gravity and takes the dummy speed as its horizontal
        /// velocity, which is 28 once moveHero has run.
        /// </summary>
        public void TransformHeroBack()
        {
            superHero.visible = false;
            superHero.animation.visible = false;
            superHero.enableLockHero = false;
            superHero.generateSpeedStreak = false;
            superHero.powerSound.stop();
            superHero.meteorBG.stop();
            superHero.kill = true;

            Self.cameraManager.linkedObject = hero;
            hero.visible = true;
            hero.collidesWithSolid = true;
            hero.heroInMinecart = false;
            hero.ApplyGravity = true;
            hero.gravityMultiplier = 0.16f;
            hero.ChangeState("hurtToFall", true);
            hero.Velocity = new Vector2(superHero.dummy.speed, 0);
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            Self.camera.tweenFactor = 0.045f;
            hero.gravityMultiplier = 1f;
            hero.isShieldUpgradeAvaible = oldHeroShieldAvaivle;

            // Triggers the named wall once the cutscene is over.
            InvisibleWall wall = Self.GetObjectByName<InvisibleWall>("Wall2");
            wall.Trigger();
        }
    }
}

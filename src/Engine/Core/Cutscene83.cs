/*
 * Scripts a closing boss cutscene and the explosion object it spawns. The constructor places the
 * hero beside the boss and starts a long shake and vibration. It schedules explosions from 5000 ms
 * and automatic running from 8000 ms, both until 19000 ms, which is when VerifyCutsceneEnd ends
 * the scene. Two countdowns spawn CutBoom objects away from the hero, and the run queues right,
 * dash and jump commands and refills energy. The ending marks the world beaten, saves and requests
 * a stage change.
 */
using MelneTia.Engine;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using static MelneTia.Scenes.Sandbox;
using MelneTia.Core;
using MelneTia.Engine.Music;
using MelneTia.Engine.Core;
using MelneTia.Engine.Tilemap;

namespace MelneTia.Engine.Core
{
    class CutScene83DiEnd : Cutscene
    {
        int movementIndex;

        AlienBoss alienBoss;

        int canDash;

        bool newBG;
        int delayExplosions;
        int delayExplosions2;
        public CutScene83DiEnd(Rectangle area, string name) : base(area, name)
        {
            alienBoss = Self.GetObjectByName<AlienBoss>("Papa Bidi");

            // The hero starts 180 units right of the boss, mirrored.
            hero.Position.X = alienBoss.Position.X + 180;
            hero.animation.flip = SpriteEffects.FlipHorizontally;
            Self.AddObject(new ScreenFlash(60, 0.01f));

            Self.cameraManager.ShakeCamera(40000, 2f, false, false);
            Controller.VibrateController(40000f, 0f);

            AddEvent(AddExplosions, 5000, 19000);

            // Mirrors the hero back and forth at 6300, 7000 and 7600 ms, before the camera is
            // centered at 7700.
            eventList.Add(new CutsceneEvent(() => { hero.animation.flip = SpriteEffects.None; }, 5000 + 1300));
            eventList.Add(new CutsceneEvent(() => { hero.animation.flip = SpriteEffects.FlipHorizontally; }, 5000 + 2000));
            eventList.Add(new CutsceneEvent(() => { hero.animation.flip = SpriteEffects.None; }, 5000 + 2600));
            eventList.Add(new CutsceneEvent(() => { SwitchManager.local.SetSwitch("meMataPorFavo", true); Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED; }, 5000 + 2700));

            AddEvent(moveHero, 8000, 19000);
        }

        public override void Update(GameTime gameTime)
        {
            // newBG makes the background swap happen only once, the first time the hero passes x
            // 1344.
            if(hero.Position.X > 1344 && newBG == false)
            {
                newBG = true;
                Self.tilemap.backgrounds.Clear();
                Self.tilemap.backgrounds.Add(new ParallaxTexture("Levels/8/bg", 1, 1, Vector2.Zero));
            }

            base.Update(gameTime);
        }

        public void AddExplosions()
        {
            // Post-decrement countdown: after a reset to 4 it spawns on every fifth run (4, 3, 2,
            // 1, 0). It starts at 0, so the first run spawns. The second counter resets to 3 and
            // spawns on every fourth run.
            if (delayExplosions-- <= 0)
            {
                delayExplosions = 4;
                var p = RNG.NextVector2(0, 2256, 848, 848 + 400);
                // The do-while draws a new point before each test, so every kept point comes from
                // bounds 0..2256 by 848..1248 and lies at least 100 from the hero.
                do
                {
                    p = RNG.NextVector2(0, 2256, 848, 848 + 400);
                } while (Vector2.Distance(p, hero.Position) < 100);

                CutBoom b = new CutBoom(10, p);
                Self.AddObject(b);
            }
            if (delayExplosions2-- <= 0)
            {
                delayExplosions2 = 3;
                var p = RNG.NextVector2(Self.camera.position.intX(), hero.Position.X - 150, 848, 848 + 400);
                do
                {
                    p = RNG.NextVector2(0, 2256, 848, 848 + 400);
                } while (Vector2.Distance(p, hero.Position) < 100);

                CutBoom b = new CutBoom(10, p);
                Self.AddObject(b);
            }
        }

        public void moveHero()
        {
            // Matches the 19000 ms end time.
            if (cutsceneTime.TotalMilliseconds > 19000) return;

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));

            // Dashes on every 26th run (the counter resets to 25) while the hero is left of 2204;
            // dash availability is set each time before the command is queued.
            if (canDash-- <= 0 && hero.Position.X < 2204)
            {
                hero.isDashAvaible = true;
                canDash = 25;
                commandList.Add(new CutsceneCommand(KeyAction.Command.DASH, 0));
            }
            // Past 2264, a jump is queued on every run.
            if (hero.Position.X > 2264)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 0));
            }

            // Adds 0.7/36 per run, so 36 runs refill 0.7; once energy reaches the max, the else
            // branch pins it there.
            if (hero.energy < hero.maxEnergy)
            {
                hero.energy += 0.7f / 36f;
            }
            else
            {
                hero.energy = hero.maxEnergy;
            }
        }

        public override void OnCutsceneEnd()
        {
            Controller.VibrateController(0);
            // With currentWorld 3, for example, this sets world3Beaten in the stage save, which
            // then becomes the current save before writing.
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Self.currentWorld + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            // Requests a stage change with nextStage -2, nextWorld -3 and checkpoint 0; the base
            // handling runs last.
            Self.StageEnded = true;
            Self.nextStage = -2;
            Self.nextWorld = -3;
            Self.checkPoint = 0;
            Self.changingStage = true;
            base.OnCutsceneEnd();
        }

        /// <summary>
        /// Replaces the base end test: the scene ends once more than 19000 ms have elapsed.
        /// </summary>
        public override void VerifyCutsceneEnd()
        {
            cutSceneEnded = cutsceneTime.TotalMilliseconds > 19000;
        }
    }

    /// <summary>
    /// One-shot explosion sprite that flags itself for removal when its animation finishes.
    /// </summary>
    class CutBoom : AnimatedObject
    {
        int delay;
        public CutBoom(int delay, Vector2 pos) : base(Loader.LoadTexture("Objects/explosaoend", Loader.ContentGroup.LEVEL))
        {
            // Seven frames, each a seventh of the sheet width, played once at a random rate; the
            // callback flags the object for removal.
            animation.AddAnimationC("boom", animation.spriteSheet.Width / 7, animation.spriteSheet.Height, 7, RNG.NextInt(3, 7), Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => { kill = true; });
            animation.SetAnimation("boom", false);
            Position = pos;
            this.delay = delay;
            collidesWithSolid = false;
            isSolid = false;

            // Sound plays only when the roll exceeds 6, at 0.33 volume, so most explosions are
            // silent.
            if (RNG.NextInt(0, 10) > 6)
            {
                SoundManager.CreateSound("lsr_boom", "Content/Enemies/bossAlien/Alien explosao.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.PlaySceneSoundFX("lsr_boom", false).setVolume(0.33f);
            }
            ignoresCollision = true;
            spriteLayer = 4;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Empty so explosions compute no collision bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {

        }
    }
}

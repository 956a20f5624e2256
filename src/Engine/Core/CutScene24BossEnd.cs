/*
 * Plays the scene after the GorillaBoss fight, without cinema bars. The hero walks to X 540. At
 * 3050 the trees are triggered and walls removed, with a flash and falling sparkles. The screen
 * then shakes with a tree-breaking sound, and the camera is held in place until 11800 while the
 * hero runs right faster and jumps. The boss music is set not to loop and is seeked to 52800 ms.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Engine.Core
{
    class CutScene24BossEnd : Cutscene
    {
        public CutScene24BossEnd(Rectangle area, string name) : base(area, name)
        {
            ShowCinemaBars = false;
            AddEvent(() => WalkHero(), 100, 2700);
            AddEvent(() => BlinkTrees(), 3050);
            AddEvent(() => ShakeScreen(), 3200, 11700);
            AddEvent(() => UnlockCamera(), 11800);
            AddEvent(() => ShakeScreen(), 11900, 14000);
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 100));

            var bossScene = Sandbox.Self.GetObjectByName<GorillaBoss>("Boss");
            bossScene.BossMusic.setMode(FMOD.MODE.LOOP_OFF);
            bossScene.BossMusic.setPosition(52800, FMOD.TIMEUNIT.MS);

            SoundManager.CreateSound("Arvore quebrando cut", @"Content/Sound/Level 2/Arvore quebrando cut.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        void WalkHero()
        {
            // Adds a new RIGHT step of 160 only when no command is pending, until the hero reaches
            // X 540.
            if (hero.Position.X < 540 && commandList.Count == 0)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 160));

            }
        }

        void BlinkTrees()
        {
            Sandbox.Self.GetObjectByName<Object2D>("TheTrunk").Trigger();
            Sandbox.Self.GetObjectByName<Object2D>("TheRoot").Trigger();
            Sandbox.Self.GetObjectByName<Object2D>("BigWallR").kill = true;
            Sandbox.Self.GetObjectByName<Object2D>("WallTexture").kill = true;
            Sandbox.Self.GetObjectByName<Object2D>("SemiWall").kill = true;
            Sandbox.Self.AddObject(new ScreenFlash(120, 0.01f));
            Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();
            for (int i = 0; i < 128; i++)
            {
                // Makes 128 sparkles at random points in the camera bounds, each lifted 180 and
                // falling at 1 to 2.5. Alpha starts at 8 with an alphaDecay of 0.01, which takes
                // 700 decrements to reach 1.
                var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(cameraBounds), 2, 6, MelneTia.Core.Animation.LoopType.InfiniteLoop);
                particle.position.Y -= 180;
                particle.velocity.Y = RNG.NextFloat(1f, 2.5f);
                particle.animation.alpha = 8;
                particle.alphaDecay = 0.01f;
                Sandbox.Self.particleLayers[RNG.NextInt(0, 5)].AddSimpleParticle(particle);
            }
            // Queues the run: RIGHT from 9000 to 17000 and JUMP from 12600 to 13200, with a
            // movespeedModifier of 1.5 set below.
            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT,9000,17000));
            commandList.Add(new CutsceneCommand(KeyAction.Command.JUMP, 12600, 13200));

            // Swaps the camera areas and pins the camera at its current position; UnlockCamera
            // clears the override at 11800.
            Sandbox.Self.GetObjectByName<Object2D>("Camera").kill = true;
            Sandbox.Self.GetObjectByName<Object2D>("Camera2").Trigger();
            Sandbox.Self.hero.movespeedModifier = 1.5f;
            Sandbox.Self.camera.OverridePosition(Sandbox.Self.camera.position);
        }

        /// <summary>
        /// Shared by both ShakeScreen windows, so the tree sound plays only once.
        /// </summary>
        bool playedSound = false;

        void ShakeScreen()
        {
            // A new shake starts only when no shake is running, so calls through the window chain
            // shakes instead of restarting them.
            if (!Sandbox.Self.cameraManager.isShaking)
            {
                GorillaBoss.ShakeScreen(8, 2, 5);
            }
            // Fires on the first call after 4500 of cutscene time, which falls inside the 3200 to
            // 11700 window.
            if (cutsceneTime.TotalMilliseconds > 4500 && !playedSound)
            {
                SoundManager.PlaySceneSoundFX("Arvore quebrando cut", false);
                playedSound = true;
            }
        }

        void UnlockCamera()
        {
            Sandbox.Self.camera.isOverrided = false;
        }

    }
}

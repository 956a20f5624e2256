/*
 * Scripts the CoffinZe boss's defeat speech. At start the music base channel is moved to 135850 ms
 * and the screen flashes. The boss's summoned enemies are killed, two camera areas are triggered,
 * the hero is placed, sparkles are scattered, and only the middle coffin is left open. The boss
 * then alternates between talking and idle states and twice teleports to a chosen coffin spot
 * while the hero turns and walks. At 94 s the boss enters its coffin. From 96 s the camera is
 * frozen, both boss walls and Advance are triggered, CanEndFase is set, and the hero walks left.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene92MorteCoffinZe : Cutscene
    {
        CoffinZeBoss coffinZe;
        Vector2 cameraPos;

        public CutScene92MorteCoffinZe(Rectangle area, string name)
            : base(area, name)
        {
            coffinZe = Scenes.Sandbox.Self.GetObjectByName<CoffinZeBoss>("CoffinZeBoss");

            // PositionHero, scheduled at time 0, later replaces this with (2832, 1024).
            hero.Position.X = 8784;
            hero.animation.flip = SpriteEffects.None;

            MusicManager.Self.musicBaseChannel.setPosition(135850, FMOD.TIMEUNIT.MS);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 120));

            AddEvent(FlashScreenBig, 0);
            AddEvent(RemoveMonsters, 0);
            AddEvent(UnlockCamera, 0);
            AddEvent(PositionHero, 0);
            AddEvent(AddSparkle, 0);

            AddEvent(CloseAllDoors, 0);

            AddEvent(() =>
            {
                coffinZe.ChangeState("derrotado", true); //400
            }, 400);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando", true); //1300
            }, 1300);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando_idle", true); //16000
            }, 16000);

            // First teleport, to the RIGHT spot with modifier 150. The second, at 56900 ms, goes
            // to LEFT with 65.
            AddTeleportEvent(19000, 150, CoffinManager.CoffinSpotID.RIGHT);

            // The hero faces left, right and left again at 21000, 21800 and 22600 ms, then walks
            // right from 23600 ms.
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, 21000);
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, 21800);
            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, 22600);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 23600, 25400));

            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, 25000);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando", true); //32000
            }, 32000);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando_idle", true); //48000
            }, 48000);

            commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 48000, 48200));

            // A small upward push on the hero two seconds before the second teleport.
            AddEvent(() =>
            {
                hero.Velocity.Y = -2;
            }, 54900);

            AddTeleportEvent(56900, 65, CoffinManager.CoffinSpotID.LEFT);

            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.None;
            }, 58100);

            AddEvent(() =>
            {
                hero.animation.flip = SpriteEffects.FlipHorizontally;
            }, 58700);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 59940, 61740));

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando", true); //64000
            }, 64000);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando_idle", true); //80000
            }, 80000);

            AddEvent(() =>
            {
                coffinZe.ChangeState("falando_idle", true); //80000
            }, 80000);

            AddEvent(() =>
            {
                coffinZe.ChangeState("entrando_caixao", true); //94000
            }, 94000);

            // The camera position is captured once at 96 s, and SetCamera keeps applying it until
            // 106 s. The camera therefore stays where it was while the hero walks left from 99300
            // ms.
            AddEvent(getCameraPos, 96000);
            AddEvent(SetCamera, 96000, 106000);

            AddEvent(() =>
            {
                Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("WallBoss").Trigger();
                Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.InvisibleWall>("WallBoss2").Trigger();
                Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.Events.ChangeStageTrigger>("Advance").Trigger();
                SwitchManager.local.SetSwitch("CanEndFase", true);
            }, 96000);

            commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 99300, 106000));

        }

        /// <summary>
        /// The boss's teleport fields are filled before the state change, so they are already set
        /// when "teleport_entrando" begins.
        /// </summary>
        void AddTeleportEvent(int time, int teleportTimerModifier, CoffinManager.CoffinSpotID teleportDestination)
        {
            AddEvent(() =>
            {
                coffinZe.teleportDurationModifier = teleportTimerModifier;
                coffinZe.determinedDestination = teleportDestination;
                coffinZe.teleportDoorDetermined = true;
                coffinZe.ChangeState("teleport_entrando", true);
            }, time);
        }

        void getCameraPos()
        {
            cameraPos = Scenes.Sandbox.Self.camera.position;
        }

        void SetCamera()
        {
            Scenes.Sandbox.Self.camera.OverridePosition(cameraPos);
        }

        void UnlockCamera()
        {
            Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.Events.CameraArea>("CameraBossCut").Trigger();
            Scenes.Sandbox.Self.GetObjectByName<MelneTia.Objects.Events.CameraArea>("CameraBoss").Trigger();
        }

        void CloseAllDoors()
        {
            // The current spot is set to MIDDLE first, because CloseAllButOne is given that spot.
            // The middle coffin is then opened explicitly.
            coffinZe.currentSpot = CoffinManager.CoffinSpotID.MIDDLE;

            coffinZe.coffinManager.CloseAllButOne(coffinZe.currentSpot);

            coffinZe.coffinManager.OpenOne(CoffinManager.CoffinSpotID.MIDDLE, false);
        }

        void FlashScreenBig()
        {
            Scenes.Sandbox.Self.AddObject(new ScreenFlash(60, 0.01f)); //0
        }

        void PositionHero()
        {
            hero.Position.X = 2832;
            hero.Position.Y = 1024;
            hero.animation.flip = SpriteEffects.None;
        }

        void RemoveMonsters()
        {
            // Every summoned enemy is flagged for removal, and the list is emptied so the boss no
            // longer holds them.
            foreach (Enemy enemy in coffinZe.summonedEnemies)
            {
                enemy.kill = true;
            }

            coffinZe.summonedEnemies.Clear();
        }

        void SyncaComAMusica()
        {
        }

        void AddSparkle()
        {
            Rectangle cameraBounds = Scenes.Sandbox.Self.camera.GetCameraBounds();
            // The spawn area starts 300 above the view's top. With the height raised by 150, it
            // ends 150 above the view's bottom.
            cameraBounds.Y -= 300;
            cameraBounds.Height += 150;

            // Adds 256 sparkles. Each gets a random sparkle texture, a position in that area, a
            // downward speed from 0.65 to 2, and a layer picked by RNG.NextInt(0, 4).
            for (int i = 0; i < 256; i++)
            {
                AnimatedParticle sparkle = new AnimatedParticle(
                                               Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
                                               RNG.NextVector2(cameraBounds),
                                               2, 6,
                                               Animation.LoopType.InfiniteLoop);
                sparkle.alpha = 2.5f;
                sparkle.alphaDecay = 0.01f;
                sparkle.velocity.Y = RNG.NextFloat(0.65f, 2);

                Scenes.Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(sparkle);
            }
        }
    }
}

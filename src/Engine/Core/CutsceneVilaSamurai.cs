/*
 * A short cutscene: the camera follows the first Samurai while the hero is walked past it and
 * turned back. An attack sound plays at 3200 ms, a victory pose follows at 7000 ms, and at 8500 ms
 * the hero is locked and the camera returns to him.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using MelneTia.Objects.NPCs;

namespace MelneTia.Engine.Core
{
	class CutsceneVilaSamurai : Cutscene
	{
        public CutsceneVilaSamurai(Microsoft.Xna.Framework.Rectangle area, string name) : base(area, name)
        {
            samuraiPos = Sandbox.Self.GetObjects<Samurai>()[0].Position;
            Sandbox.Self.hero.UnlockHero();

        AddEvent(delegate()
			{
				SoundManager.PlaySceneSoundFX("attack");
			}, 3200);
			
            AddEvent(MoveHero, 0, 6500);
			
            AddEvent(Victory, 7000);
			
            AddEvent(Lock, 8500);

            Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.GetObjects<Samurai> ()[0];
        }

        bool switchedDirection = false;
        Vector2 samuraiPos;
		void MoveHero()
		{
            if (switchedDirection)
                return;

            // Each call in the 0–6500 ms window queues a one-shot RIGHT until the hero is 100
            // pixels past the samurai, then queues one LEFT if he is not already flipped and stops
            // issuing input.
            if (hero.Position.X < samuraiPos.X + 100f)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.RIGHT, 0));
            }else
            if (!hero.animation.flippedHorizontally)
            {
                commandList.Add(new CutsceneCommand(KeyAction.Command.LEFT, 0));
                switchedDirection = true;
            }
        }

        void Victory()
		{
            Sandbox.Self.hero.ChangeState("victory");
        }

        void Lock()
        {
            Sandbox.Self.hero.LockHero();
            Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.hero;
        }
	}
}

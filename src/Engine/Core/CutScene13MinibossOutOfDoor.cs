/*
 * Shows the hero stepping out of a door when the current checkpoint is the miniboss checkpoint of
 * the current world. The hero starts invisible in the "walkingOut" state, 16 to the right, and
 * SairDaPorta fades it in between 2000 and 4000. At any other checkpoint the cutscene ends at
 * once.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class CutScene13MinibossOutOfDoor : Cutscene
    {
        public CutScene13MinibossOutOfDoor(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint != GetMinibossCheckpointByStage())
            {
                cutSceneEnded = true;
                return;
            }


            hero.animation.alpha = 0;
            hero.ChangeState("walkingOut", false);
            hero.Position.X += 16;
            eventList.Add(new CutsceneEvent(SairDaPorta, 2000, 4000));
        }

        /// <summary>
        /// Maps the current world to its miniboss checkpoint; any world other than 1 to 3 uses 2.
        /// </summary>
        int GetMinibossCheckpointByStage()
        {
            switch (Scenes.Sandbox.Self.currentWorld)
            {
                case 1: return 2;
                case 2: return 3;
                case 3: return 5;
                default: return 2;
            }
        }

        void SairDaPorta()
        {
            // Alpha rises by 0.006 per call, so going from 0 to full takes about 167 calls; the
            // clamp then holds it at exactly 1 and switches to idle.
            hero.animation.alpha += 0.006f;

            if(hero.animation.alpha >= 1)
            {
                hero.animation.alpha = 1;
                hero.ChangeState("idle", false);
            }

        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            // Checkpoint 2 is the value returned for world 1 and for unknown worlds, so only those
            // end in the victory pose.
            if (Sandbox.Self.checkPoint == 2) hero.ChangeState("victory", true);
        }
    }
}

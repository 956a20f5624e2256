/*
 * On a fresh start the hero begins invisible in the walkingOut state, 16 units right, and
 * SairDaPorta raises its alpha from 2000 to 5000 ms. With a checkpoint reached, the cutscene just
 * ends.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class CutScene42Beggining : Cutscene
    {
        public CutScene42Beggining(Rectangle area, string name) : base(area, name)
        {
            if (Sandbox.Self.checkPoint > 0)
            {
                cutSceneEnded = true;
                return;
            }

            hero.animation.alpha = 0;
            hero.ChangeState("walkingOut", false);
            hero.Position.X += 16;

            eventList.Add(new CutsceneEvent(SairDaPorta, 2000, 5000));
        }

        /// <summary>
        /// Adds 0.006 alpha per call, so full opacity needs about 167 calls. Only then is alpha
        /// clamped to 1 and the state set to idle.
        /// </summary>
        void SairDaPorta()
        {
            hero.animation.alpha += 0.006f;

            if (hero.animation.alpha >= 1)
            {
                hero.animation.alpha = 1;
                hero.ChangeState("idle", false);
            }
        }

        public override void OnCutsceneEnd()
        {
        }
    }
}

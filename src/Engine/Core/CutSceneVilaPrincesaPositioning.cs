/*
 * Walks the hero to just left of the princess-village trigger area, then hands over to a
 * CutSceneVilaPrincesa built in the constructor. A single event calls PositionHero on each update
 * until the hero arrives. At that point the event ends this cutscene and marks itself finished.
 * OnCutsceneEnd then restores gravity and the idle state and triggers the prepared cutscene.
 */
using MelneTia.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Core
{
    class CutSceneVilaPrincesaPositioning : Cutscene
    {
        CutSceneVilaPrincesa cutscene;
        int FimDaCutscene = 5000;

        public CutSceneVilaPrincesaPositioning(Rectangle area, string name)
            : base(area, name)
        {
            // The static flag is true only while the follow-up cutscene is being constructed and
            // is reset right after.
            CutSceneVilaPrincesa.IgnoreSkipCheck = true;
            cutscene = new CutSceneVilaPrincesa(PrincesaVila.CutsceneCheckBounds, "CutSceneVilaPrincesa");

            CutSceneVilaPrincesa.IgnoreSkipCheck = false;
            AddEvent(() =>
            {
                PositionHero(PrincesaVila.CutsceneCheckBounds.Left - 10f, 10);
            }, 0 , FimDaCutscene);
        }

        /// <summary>
        /// Example: hero at x 500 with target 590 gives distance 90 &gt; 10, so RIGHT is queued; at
        /// x 585 the 5-unit gap ends the walk facing right.
        /// </summary>
        public void PositionHero(float finalPositionX, int minDistanceToDestination = 10)
        {
            float distance = MathHelper.Distance(hero.Position.X, finalPositionX);
            if (distance > minDistanceToDestination)
            {
                KeyAction.Command walkDirection = (hero.Position.X > finalPositionX) ? KeyAction.Command.LEFT : KeyAction.Command.RIGHT;
                commandList.Add(new CutsceneCommand(walkDirection));
            }
            else
            {
                hero.animation.flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                cutSceneEnded = true;
                // eventList[0] is the walk event added in the constructor, the only event this
                // class adds.
                eventList[0].finished = true;
                
            }
        }

        public override void OnCutsceneEnd()
        {
            hero.ApplyGravity = true;
            hero.ChangeState("Idle", false);
            CutSceneManager.TriggerCutscene(cutscene);
        }
    }
}

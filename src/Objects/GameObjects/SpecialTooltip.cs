/*
 * Shows an attack-command tooltip balloon over the hero while the hero is inside a fixed area, and
 * destroys it when the hero leaves. If the save switch checked in the constructor is off, it stays
 * idle until StartFromCutscene is called.
 */
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects
{
    class SpecialTooltip : Object2D
    {

        bool isActive;
        Hero _hero;
        TooltipBalloon tooltip;
        bool waitCutscene;

        public SpecialTooltip(Rectangle area, string targetSwitch) : base(null)
        {

  
            collisionBounds = area;
            collidesWithSolid = false;
            if (!Save.StageSave.saveInfo.globalSwitches.GetSwitch("F1A2_fireballChest").value)
            {
                waitCutscene = true;
            }

        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Returns before base.Update too, so this object doesn't update at all while waiting.
            if (waitCutscene) return;

            if (collisionBounds.Intersects(_hero.collisionBounds))
            {
                // isActive makes entry and exit each fire once, so only one balloon exists per
                // visit.
                if (!isActive)
                {
                    isActive = true;
                    AddTooltip();
                }
            }
            else
            {
                if (isActive)
                {
                    isActive = false;
                    tooltip.Destroy();
                }
            }

            base.Update(gameTime);
        }

       

        /// <summary>
        /// Empty so the area from the constructor is kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
  
        }

        public void StartFromCutscene()
        {
            waitCutscene = false;
        }

        private void AddTooltip()
        {
            tooltip = new TooltipBalloon(Sandbox.Self.hero, Command.ATTACK,true);
            Sandbox.Self.AddObject(tooltip);
        }

    }
}

/*
 * Runs three checks around a final area and the "PrincesaFinal" NPC on every update. While the
 * hero is outside the area, it clears the leave-requirement switch and holds the princess at her
 * starting position, turned left. Outside cutscenes she is flipped to face the hero. Two event
 * switches are recomputed from the beacon count and the cutscene switches. The leave check runs
 * first, so the playability switches see a cleared requirement in the same frame.
 */
using System.Diagnostics;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.Events
{
    class Special101Trigger : Object2D
    {
        private Switch _onCut5Switch;
        private Switch _onCut6Switch;
        private Switch _canPlay059EventSwitch;
        private Switch _canPlay060EventSwitch;
        private Rectangle _area;
        private Switch _requireLeavingFinalAreaSwitch;
        private List<CrystalBeacon> _crystalBeacons;
        private Hero _hero;
        private Princesa _princesa;
        private Vector2 _princesaInitialPosition;

        public Special101Trigger(Rectangle area, string onCut5Switch, string onCut6Switch, string canPlay059EventSwitch, 
                                 string canPlay060EventSwitch, string requireLeavingFinalAreaSwitch)
            :base(null)
        {
            _area = area;
            _onCut5Switch = SwitchManager.local.GetSwitch(onCut5Switch);
            _onCut6Switch = SwitchManager.local.GetSwitch(onCut6Switch);
            _canPlay059EventSwitch = SwitchManager.local.GetSwitch(canPlay059EventSwitch);
            _canPlay060EventSwitch = SwitchManager.local.GetSwitch(canPlay060EventSwitch);
            _requireLeavingFinalAreaSwitch = SwitchManager.local.GetSwitch(requireLeavingFinalAreaSwitch);
            this.ignoresCollision = true;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            _crystalBeacons = Sandbox.Self.GetObjects<CrystalBeacon>();
            _princesa = Sandbox.Self.GetObjectByName<Princesa>("PrincesaFinal");
            // The starting position is captured once here and restored every time the hero is
            // outside the area.
            _princesaInitialPosition = _princesa.Position;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLeaveRequirement();
            UpdateControlPrincesa();
            UpdateEventPlayability();
        }

        private void UpdateControlPrincesa()
        {
            if (CutSceneManager.onCutScene)
                return;
            // She uses no flip when the hero is to her right, and FlipHorizontally otherwise,
            // including when both have the same X.
            _princesa.Flip = _hero.Position.X > _princesa.Position.X ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
        }

        private void UpdateLeaveRequirement()
        {
            // Everything below runs only while the hero is outside the area.
            if (_area.Intersects(_hero.collisionBounds))
                return;

            if (_requireLeavingFinalAreaSwitch.value)
            {
                _requireLeavingFinalAreaSwitch.value = false;
            }

            // This repeats on every update the hero spends outside, so she is held at the start
            // position, not just moved there once.
            _princesa.Position = _princesaInitialPosition;
            _princesa.TurnLeft();
        }

        private void UpdateEventPlayability()
        {
            int totalActivated = _crystalBeacons.Count(x => x.Activated);
            // Both event switches get the same value. It is true only with fewer than four beacons
            // active, the cut5 switch on, the cut6 switch off and no pending leave requirement.
            // For example, 2 beacons, cut5 on, cut6 off and the requirement off turns both on,
            // while a third active beacon would not change that but a fourth would turn both off.
            bool canPlayEvent = totalActivated < 4;

            _canPlay059EventSwitch.value = canPlayEvent && _onCut5Switch.value && !_onCut6Switch.value && !_requireLeavingFinalAreaSwitch.value;
            _canPlay060EventSwitch.value = canPlayEvent && _onCut5Switch.value && !_onCut6Switch.value && !_requireLeavingFinalAreaSwitch.value;
        }
    }
}

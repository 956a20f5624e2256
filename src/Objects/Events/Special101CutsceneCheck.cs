/*
 * Chooses which cutscene to play each time its trigger fires, based on how many CrystalBeacons are
 * activated. The first successful firing plays one of three variants (four or more active, one to
 * three, or none) and turns on the shared switch. A later firing plays the second cutscene only if
 * four or more beacons are active by then, and the object then kills itself. Each flag is set only
 * when TriggerCutscene returns true, so a start that is refused is tried again on the next firing.
 */
using System.Linq;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.Events
{
    class Special101CutsceneCheck : EventTrigger
    {
        private string _cut5Var1;
        private string _cut5Var2;
        private string _cut5Var3;
        private string _cut6;
        private Switch _onCut5Switch;
        private Rectangle _area;
        private bool _cutscene5Triggered;
        private bool _cutscene6Triggered;
        private string _crystalBeaconNames;
        private List<CrystalBeacon> _crystalBeacons;

        public Special101CutsceneCheck(Rectangle area, string cut5Var1, string cut5Var2, string cut5Var3, string onCut5Switch, string cut6)
            : base(area, true, "", true)
        {
            _area = area;
            _cut5Var1 = cut5Var1;
            _cut5Var2 = cut5Var2;
            _cut5Var3 = cut5Var3;
            _onCut5Switch = SwitchManager.local.GetSwitch(onCut5Switch);
            _cut6 = cut6;
        }

        public override void Initialize()
        {
            _crystalBeacons = Sandbox.Self.GetObjects<CrystalBeacon>();
        }

        protected override void OnTriggerEvent()
        {
            int totalActivated = _crystalBeacons.Count(x => x.Activated);
            
            // The first cutscene is still pending. The three branches together cover every count:
            // four or more, one to three, and zero or fewer.
            if (!_cutscene5Triggered)
            {
                if (totalActivated >= 4)
                {
                    if (CutSceneManager.TriggerCutscene(_cut5Var1, _area))
                    {
                        // When four or more beacons are active at the first firing, the second
                        // cutscene is also marked done. The next firing then only kills this
                        // object and never plays _cut6.
                        _cutscene6Triggered = true;
                        _cutscene5Triggered = true;
                        _onCut5Switch.value = true;
                    }
                }
                else if (totalActivated > 0 && totalActivated  <4)
                {
                    if (CutSceneManager.TriggerCutscene(_cut5Var2, _area))
                    {
                        _cutscene5Triggered = true;
                        _onCut5Switch.value = true;
                    }
                }
                else if(totalActivated <=0 )
                {
                    if (CutSceneManager.TriggerCutscene(_cut5Var3, _area))
                    {
                        _onCut5Switch.value = true;
                        _cutscene5Triggered = true;
                    }
                }
            }
            else
            {
                // The first cutscene is done. The second one waits until four beacons are active,
                // and firings with fewer active do nothing.
                if (!_cutscene6Triggered)
                {
                    if (totalActivated >= 4)
                    {
                        if (CutSceneManager.TriggerCutscene(_cut6, _area))
                        {
                            _cutscene6Triggered = true;
                            this.kill = true;
                        }
                    }
                }
                else
                {
                    this.kill = true;
                }
            }
        }
    }
}

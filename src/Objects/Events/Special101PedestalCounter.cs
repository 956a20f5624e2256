/*
 * Copies the count of activated CrystalBeacons into two switches on every update and opens the
 * temple door once. One to three active turns the first switch on and the second off, and four or
 * more does the reverse. With none active, neither switch is touched, so both keep their last
 * values.
 */
using System.Linq;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.Events
{
    class Special101PedestalCounter : Object2D
    {
        private Switch _onePedestalSwitch;
        private Switch _allPedestalsSwitch;
        private List<CrystalBeacon> _pedestals;
        private bool openedDoor;
        private TempleDoor templeDoor;

        public Special101PedestalCounter(string OnePedestalSwitch, string AllPedestalsSwitch)
            : base(null)
        {
            _onePedestalSwitch = SwitchManager.local.GetSwitch(OnePedestalSwitch);
            _allPedestalsSwitch = SwitchManager.local.GetSwitch(AllPedestalsSwitch);
            this.ignoresCollision = true;
        }

        public override void Initialize()
        {
            _pedestals = Sandbox.Self.GetObjects<CrystalBeacon>();
            templeDoor = Sandbox.Self.GetObjectByName<TempleDoor>("TempleDoor");
        }

        public override void Update(GameTime gameTime)
        {
            int totalActivated = _pedestals.Count(p => p.Activated);

            if (totalActivated >= 1 && totalActivated <= 3)
            {
                _onePedestalSwitch.value = true;
                _allPedestalsSwitch.value = false;
            }
            else if(totalActivated >= 4)
            {
                _onePedestalSwitch.value = false;
                _allPedestalsSwitch.value = true;
                // openedDoor limits the Opening request to the first update with four or more
                // active. A later drop in the count does not close or reopen the door.
                if (!openedDoor)
                {
                    openedDoor = true;
                    templeDoor.SetDoorState(TempleDoor.DoorState.Opening);
                }
            }
            base.Update(gameTime);
        }
    }
}

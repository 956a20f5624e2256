/*
 * Marks an area where minions enter and leave play and where the boss is sent into limbo.
 * SpawnPenguin and DespawnPenguin move a minion between the boss's DespawnedPenguins and
 * SpawnedPenguins lists. The minion's Spawned flag stops either move from being done twice. A
 * minion or boss that touches the pit while moving in a direction other than the pit's counts as
 * arriving: the minion is despawned and the boss is put in limbo.
 */
using System.Collections.Generic;
using System.Linq;
using MelneTia;
using Microsoft.Xna.Framework;

using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class PenguinPit : CustomMarker
    {
        public readonly PenguinSlideDirection PenguinSlideDirection;
        public readonly int Elevation;
        public PenguinPit(Rectangle area, bool isOnRight, int elevation)
            : base(area)
        {
            // isOnRight maps to LeftToRight. The pit's direction is the one its penguins slide out
            // in, and any other direction marks an arrival.
            PenguinSlideDirection = isOnRight ? PenguinSlideDirection.LeftToRight : PenguinSlideDirection.RightToLeft;
            Elevation = elevation;

            ignoresCollision = false;
        }

        PenguinBoss _boss;
        public override void Initialize()
        {
            // First throws if there is no boss. The pit needs the boss for its penguin lists.
            _boss = Sandbox.Self.GetObjects<PenguinBoss>().First();
            base.Initialize();
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is PenguinMinion)
            {
                PenguinMinion ob = otherObject as PenguinMinion;

                if (ob.PenguinSlideDirection != PenguinSlideDirection)
                {
                    DespawnPenguin(ob);
                }
            }
            else
                if (otherObject is PenguinBoss)
                {
                    PenguinBoss ob = otherObject as PenguinBoss;

                    // A boss already in limbo gets no second call.
                    if (ob.OnLimbo)
                        return;

                    if (ob.PenguinSlideDirection != PenguinSlideDirection)
                    {
                        ob.SetLimboState(true);
                    }
                }
        }

        public void SpawnPenguin(PenguinMinion penguin, bool jumpOnStart = false, int jumpCount = 0)
        {
            if (penguin.Spawned)
                return;

            penguin.Spawned = true;
            _boss.DespawnedPenguins.Remove(penguin);
            _boss.SpawnedPenguins.Add(penguin);
            // Clearing kill and adding the penguin to the sandbox again brings back an object that
            // DespawnPenguin had marked as killed.
            penguin.kill = false;

            Sandbox.Self.AddObject(penguin);
            penguin.Slide(this, jumpOnStart, jumpCount);
        }

        void DespawnPenguin(PenguinMinion penguin)
        {
            if (!penguin.Spawned)
                return;

            penguin.Spawned = false;
            _boss.DespawnedPenguins.Add(penguin);
            _boss.SpawnedPenguins.Remove(penguin);
            penguin.kill = true;
            // The penguin is parked at float.MinValue coordinates, far from the play area, until
            // it is spawned again.
            penguin.Position = new Vector2(float.MinValue, float.MinValue);
        }
    }
}

/*
 * Releases the boss's parked penguin minions through one pit as a timed line. SpawnLine arms it
 * with a start delay and pit settings. Each Update call then counts down and hands one penguin to
 * the pit, tagging it with the current wave so it is not picked twice. When no untagged penguin is
 * left, ReadyToSpawn turns true again.
 */
using System;
using System.Linq;

namespace MelneTia.Objects
{
    class PenguinLineSpawner
    {
        public bool ReadyToSpawn { get; private set; }

        PenguinBoss _boss;

        int _counterToStart;
        int _penguinIntervalCounter;
        int wave;


        PenguinPit _pit;
        bool _jumpOnStart;
        int _jumpCount;

        public PenguinLineSpawner(PenguinBoss boss)
        {
            _boss = boss;
            ReadyToSpawn = true;
        }

        bool _activated;

        public void SpawnLine(int counterToStart, PenguinPit pit, bool JumpOnStart, int jumpCount)
        {
            if (!ReadyToSpawn)
                throw new Exception("You must wait until ReadyToSpawn equals true");

            _activated = true;
            // A new wave number makes every despawned penguin eligible again, because Update skips
            // only penguins already tagged with this number.
            wave++;
            _counterToStart = counterToStart;
            _pit = pit;

            _jumpOnStart = JumpOnStart;
            _jumpCount = jumpCount;
            _penguinIntervalCounter = 0;
            ReadyToSpawn = false;
        }

        public void Abort()
        {
            _activated = false;
        }

        public void Update()
        {
            if (!_activated)
                return;

            // This is a postfix decrement: with counterToStart 3, three calls return and the
            // fourth one spawns.
            if (_counterToStart-- > 0)
                return;

            if (_penguinIntervalCounter-- > 0)
                return;


            var q = _boss.DespawnedPenguins.Where(p => p.Wave != wave);

            if (q.Count() == 0)
            {
                ReadyToSpawn = true;
                _activated = false;
                return;
            }

            var penguin = q.First();
            penguin.Wave = wave;
            _pit.SpawnPenguin(penguin, _jumpOnStart, _jumpCount);
            // Nine skipped calls plus the spawning one give one penguin every ten Update calls.
            _penguinIntervalCounter = 9;
        }
    }
}

/*
 * Pulls the alien platforms that share one name back to a fixed waypoint whenever any of them
 * overlaps a given rectangle and every listed switch is on. The object never collides and never
 * draws. Initialize gathers the platforms by name from the scene. Each Update then checks the
 * switches, tests each platform's collision bounds against the rectangle and calls Reset on every
 * overlapping one with the stored spawn index and stopped flag.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using DumaCommon.Engine.Tilemap;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects
{
    public class AlienPathReseter : Object2D
    {
        //--Fields--
        List<AlienPlatform> _platforms;
        string _alienPathName;
        int _spawnIndex;
        bool _stopped;
        Rectangle _area;
        List<Switch> _conditions = new List<Switch>();

        //--Constructors--
        public AlienPathReseter(Rectangle area, string alienPathName, string conditions, int spawnIndex, bool stopped) : base(null)
        {
            _spawnIndex = spawnIndex;
            _stopped = stopped;
            _alienPathName = alienPathName;
            _area = area;
            // Conditions come as a comma-separated list of switch names. A null or empty string
            // leaves the list empty, so the reset then needs no switch.
            if (!string.IsNullOrEmpty(conditions))
            {
                string[] conds = conditions.Split(',');
                foreach (string s in conds)
                {
                    _conditions.Add(SwitchManager.local.GetSwitch(s));
                }
            }
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        //--Methods--
        public override void CalculateCollisionBounds() { }

        public override void Initialize()
        {
            // Platforms are matched by name once, so only those already in the scene when
            // Initialize runs are watched.
            _platforms = Sandbox.Self.GetObjects<AlienPlatform>().Where(ap => ap.name == _alienPathName).ToList();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            VerifyAlienPathRespawn();
        }

        void VerifyAlienPathRespawn()
        {
            if (_platforms.Count <= 0)
                return;

            foreach (Switch s in _conditions)
            {
                if (!s.value)
                    return;
            }

            foreach (AlienPlatform p in _platforms)
            {

                if (p.collisionBounds.Intersects(_area))
                {
                    p.Reset(_spawnIndex, _stopped);
                }
            }
        }
    }
}

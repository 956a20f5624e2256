/*
 * Plays one looping sound whose volume rises while any object of a named type is on screen and
 * falls otherwise. The constructor resolves the type and starts the sound at zero volume.
 * Initialize collects the matching objects once. Each Update steps the volume toward maxVolume or
 * toward zero.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects
{
    class SingleSoundPlayer : Object2D
    {
        Type objType;
        FMOD.Channel sound;
        List<Object2D> objs;
        float maxVolume;
        public SingleSoundPlayer(string typeName, string soundName, float maxVolume) : base(null)
        {
            string[] folderNames = { "Enemies",
                "GameObjects",
                "LightSources",
                "Particles",
                "Platforms",
                "Projectiles",
                "Events",
                "Events.Music",
                "NPCs"
            };

            // The name is tried first directly in MelneTia.Objects, then in each sub-namespace
            // listed above until one resolves.
            objType = Type.GetType("MelneTia.Objects." + typeName);

            // A maxVolume of zero is treated as 1.
            if(maxVolume == 0) { maxVolume = 1; }
            this.maxVolume = maxVolume;

            if (objType == null)
            {
                //Loop over all folders until found
                foreach(string f in folderNames)
                {
                    objType = Type.GetType("MelneTia.Objects." + f + "." + typeName);
                    if(objType != null)
                    {
                        break;
                    }
                }
            }
            sound = SoundManager.PlaySceneSoundFX(soundName, false);
            sound.setMode(FMOD.MODE.LOOP_NORMAL);
            sound.setVolume(0);

        }

        public override void Initialize()
        {
            // Matching uses the exact runtime type, so subclasses are not counted. The list is
            // fixed here, so objects added later are not tracked.
            objs = (from x in Sandbox.Self.GetObjects<Object2D>() where x.GetType() == objType select x).ToList<Object2D>();
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            if(objs.Any(x => ObjectOnScreen(x)))
            {
                float vol = 0;
                sound.getVolume(out vol);
                // At 0.02 per update the volume takes 50 updates to go from 0 to 1.
                vol = vol.StepTowards(maxVolume, 0.02f);
                sound.setVolume(vol);
            }
            else
            {
                float vol = 0;
                sound.getVolume(out vol);
                vol = vol.StepTowards(0, 0.02f);
                sound.setVolume(vol);
            }


            base.Update(gameTime);
        }

        bool ObjectOnScreen(Object2D obj)
        {
            // An object counts as visible if its position is inside the camera bounds or its
            // onScreen flag is set.
            return Sandbox.Self.camera.GetCameraBounds().Contains(obj.Position.ToPoint()) || obj.onScreen;
        }
    }
}

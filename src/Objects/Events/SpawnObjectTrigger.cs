/*
 * Creates an object from a type name when the trigger fires and places it at a target position.
 * The type is resolved by reflection and built with its parameterless constructor. In respawn
 * mode, a new object is added only if none was spawned yet or the last one was killed. The base
 * trigger is not called in that mode, so it can fire again later. Otherwise, every firing adds an
 * object and then runs the base trigger.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

namespace MelneTia.Objects.Events
{
    class SpawnObjectTrigger : EventTrigger
    {
        string objType;
        Vector2 targetPos;
        bool respawn;
        /// <summary>
        /// The last object this trigger added. Respawn mode checks it to decide whether a
        /// replacement is needed.
        /// </summary>
        Object2D obj;

        public SpawnObjectTrigger(Rectangle area, string objType, float x, float y, bool respawn) : base(area, false, "", true)
        {
            this.objType = objType;
            targetPos = new Vector2(x, y);
            this.respawn = respawn;
        }

        protected override void OnTriggerEvent()
        {
            
            // The instance is built on every firing, even in respawn mode when it is then left
            // unused.
            Object2D newObj = (Object2D)Activator.CreateInstance(GetType(objType));
            newObj.Position = targetPos;

            if (respawn)
            {
                if (obj == null || obj.kill)
                {
                    obj = newObj;
                    Sandbox.Self.AddObject(newObj);
                }
            }
            else
            {
                 obj = newObj;
                Sandbox.Self.AddObject(newObj);
                base.OnTriggerEvent();
            }
        }

        /// <summary>
        /// Tries the name directly under MelneTia.Objects first, then under each sub-namespace in
        /// the listed order, and the first match wins. For example, "SwitchOnTime" fails as
        /// MelneTia.Objects.SwitchOnTime and under the first six sub-namespaces, then resolves as
        /// MelneTia.Objects.Events.SwitchOnTime. The result is null when nothing matches.
        /// </summary>
        Type GetType(string type)
        {
            string[] namespaces = new string[] { "Enemies", "GameObjects", "LightSources", "Particles", "Platforms", "Projectiles", "Events", "Events.Music" };

            Type t = Type.GetType("MelneTia.Objects." + type);
            
            if (t == null)
            {
                foreach (string space in namespaces)
                {
                    t = Type.GetType("MelneTia.Objects." + space + "." + type);
                    if (t != null)
                        break;
                }
            }

            if(t == null)
                Trace.WriteLine(string.Format("Invalid Object type {0}", type));
            return t;
        }
    }
}

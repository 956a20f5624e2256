/*
 * Resolves short type names to types in MelneTia.Objects or one of its listed sub-namespaces, and
 * memoizes both the resolved types and their constructor parameter lists in a lazily created
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelneTia.src.Engine
{
    internal class TypeCache
    {
        private static TypeCache _instance;

        public static TypeCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TypeCache();
                }

                return _instance;
            }
        }

        private Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private Dictionary<Type, ParameterInfo[]> _paramsInfos = new Dictionary<Type, ParameterInfo[]>();
        /// <summary>
        /// Searched in this order after the root namespace; the first match wins, so a name present
        /// in two namespaces resolves to the earlier one.
        /// </summary>
        private readonly string[] _folderNames = { "Enemies", "GameObjects", "LightSources", "Particles", "Platforms", "Projectiles", "Events", "Events.Music", "NPCs" };

        public TypeCache()
        { }

        public void ClearCache()
        {
            _types.Clear();
            _paramsInfos.Clear();
        }

        public Type GetType(string typeName)
        {
            if (_types.ContainsKey(typeName))
            {
                return _types[typeName];
            }

            Type p = null;
            
            // Type.GetType with a name that gives no assembly looks only in the calling assembly
            // and the core library.
            p = Type.GetType("MelneTia.Objects." + typeName);

            if (p == null)
            {
                foreach (var folderName in _folderNames)
                {
                    p = Type.GetType("MelneTia.Objects." + folderName + "." + typeName);
                    if (p != null)
                        break;
                }
            }

            // Only successful lookups are cached, so an unknown name returns null and is searched
            // again on every call.
            if (p != null)
            {
                _types.Add(typeName, p);
            }

            return p;
        }

        public ParameterInfo[] GetParemeterInfo(Type type)
        {
            if (type == null)
                return null;
            
            if (_paramsInfos.ContainsKey(type))
            {
                return _paramsInfos[type];
            }

            // Uses the first public constructor that reflection returns; a type with no public
            // constructor makes the indexing throw.
            var p = type.GetConstructors()[0].GetParameters();

            if (p != null)
            {
                _paramsInfos.Add(type, p);
            }

            return p;
        }
    }
}

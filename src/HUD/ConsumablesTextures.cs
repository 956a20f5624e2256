/*
 * Keeps a lookup from consumable classes to their HUD icon textures, filled by Initialize and read
 * by GetConsumableTexture.
 */
using System;
using System.Collections.Generic;
using MelneTia.Objects.Consumables;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.HUD
{
    public static class ConsumablesTextures
    {

        static Dictionary<Type, Texture2D> _itemTextures;

        static bool _initialized;

        public static void Initialize() {
            RegisterItemTextures();
        }

        /// <summary>
        /// Each call builds a fresh dictionary, so calling Initialize again reloads the icons
        /// instead of failing on duplicate keys.
        /// </summary>
        private static void RegisterItemTextures() {
            _initialized = true;

            _itemTextures = new Dictionary<Type, Texture2D>();

            _itemTextures.Add(typeof(ArmorPot), Loader.LoadTexture("Hud/ItemIcons/Potion_DEF", Loader.ContentGroup.HUD));
            _itemTextures.Add(typeof(BigHealthPot), Loader.LoadTexture("Hud/ItemIcons/Potion_HP_L", Loader.ContentGroup.HUD));
            _itemTextures.Add(typeof(DamagePot), Loader.LoadTexture("Hud/ItemIcons/Potion_DMG", Loader.ContentGroup.HUD));
            _itemTextures.Add(typeof(EnergyPot), Loader.LoadTexture("Hud/ItemIcons/Potion_Energy", Loader.ContentGroup.HUD));
            _itemTextures.Add(typeof(MediumHealthPot), Loader.LoadTexture("Hud/ItemIcons/Potion_HP_M", Loader.ContentGroup.HUD));
            _itemTextures.Add(typeof(SmallHealthPot), Loader.LoadTexture("Hud/ItemIcons/Potion_HP_S", Loader.ContentGroup.HUD));
        }

        /// <summary>
        /// Returns null before Initialize has run and for any unregistered type. Matching uses the
        /// exact runtime type, so a subclass of a listed potion gets no icon. The item must not be
        /// null, since GetType is called on it.
        /// </summary>
        public static Texture2D GetConsumableTexture(Consumable item) {
            if (!_initialized) return null;

            Type t = item.GetType();
            if (_itemTextures.ContainsKey(t))
            {
                return _itemTextures[t];
            }

            return null;
        }
    }
}

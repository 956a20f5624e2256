/*
 * A level spot that launches a barrel after a delay while debris particles play. SpawnBarrel takes
 * the next barrel from BarrelManager and starts a countdown. Update, called each frame, places the
 * barrel at the subclass's spawn point with its exit velocity and adds it to the sandbox with
 * solid collision off. Once the barrel leaves the spot's bounds, Update turns collision back on
 * and lets go of it. Subclasses supply the positions, the velocity and the particle behaviour.
 */
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects {
    public abstract class CobraSpot : Object2D {
        private bool _initialPosition;

        private ReiCobraBarrel _barrel;
        private bool _spawningBarrel;
        private int _spawnBarrelDelay;
        private bool _controllingBarrel;

        protected Rectangle _bounds;
        public bool isLeftSpot;

        // Particles
        protected int _particleGenerationCounter;
        protected Texture2D[] particleTextures;

        /// <summary>
        /// The particles string names a surface whose debris textures are loaded here; the spot
        /// itself takes no part in collision.
        /// </summary>
        public CobraSpot(Rectangle area, string particles, bool initialPosition = false, bool leftSpot = false)
            : base(null) {

            LoadParticles(particles);

            _initialPosition = initialPosition;
            ignoresCollision = true;
            isLeftSpot = leftSpot;
            _bounds = area;
        }

        /// <summary>
        /// Maps a surface name to a debris texture folder and loads four textures numbered 1 to 4
        /// from it.
        /// </summary>
        private void LoadParticles(string type) {
            string path = "";

            switch (type) {
                case "grass":
                    path = "Enemies/DLC_MINIBOSS/reicobra/debris";
                    break;
                case "concrete":
                    path = "Enemies/bossSnake/debris";
                    break;
                case "sand":
                    path = "Enemies/DLC_BEACH/bossSnake/debris";
                    break;
                case "brick":
                    path = "Enemies/DLC_BEACH/reicobra/debris";
                    break;
            }

            particleTextures = new Texture2D[4];
            for (int i = 0; i < 4; i++)
                particleTextures[i] = Loader.LoadTexture(path + (i + 1), Loader.ContentGroup.LEVEL);
        }

        public abstract void CreateBurstParticles(int amount);
        public abstract Vector2 GetSpawnPosition();
        public abstract Vector2 GetBarrelSpawnPosition();
        public abstract void UpdateParticles();
        protected abstract Vector2 GetBarrelExitVelocity();

        public bool IsInitialPosition {
            get { return _initialPosition; }
        }

        public Rectangle Bounds {
            get { return _bounds; }
        }

        public void CreateSpawningParticles(int duration) {
            _particleGenerationCounter = duration;
        }

        public void Update() {
            if (_spawningBarrel) {
                // Because of the pre-decrement, a delay of 3 launches on the third Update, and a
                // delay of 0 or less launches on the first.
                if (--_spawnBarrelDelay <= 0) {
                    _barrel.Position = GetBarrelSpawnPosition();
                    _barrel.Velocity = GetBarrelExitVelocity();
                    // Collision is off so the barrel can pass out of the spot's area unhindered.
                    _barrel.collidesWithSolid = false;
                    Sandbox.Self.AddObject(_barrel);
                    _controllingBarrel = true;
                    _spawningBarrel = false;
                }
            }

            // Give up controlling barrel
            if (_controllingBarrel && !_barrel.collisionBounds.Intersects(_bounds)) {
                // Collision returns only once the barrel's box no longer overlaps _bounds, and
                // then the spot forgets the barrel.
                _barrel.collidesWithSolid = true;
                _controllingBarrel = false;
                _barrel = null;
            }
        }

        public void SpawnBarrel(int delay, float lifeRatio) {
            _spawningBarrel = true;
            _spawnBarrelDelay = delay;
            // The particle counter gets the same value as the delay, so debris is generated for as
            // long as the launch is pending.
            CreateSpawningParticles(delay);
            _barrel = BarrelManager.GetNextBarrel(lifeRatio);
        }

        public bool Busy {
            // Stays true from SpawnBarrel until Update releases the barrel.
            get { return _spawningBarrel || _controllingBarrel || _barrel != null; }
        }
    }
}

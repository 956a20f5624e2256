/*
 * A wind zone that drives a shared BlizzardManager's snow direction and opacity, and pushes the
 * hero while the hero is fully inside its rectangle. A looping wind sound's volume follows the
 * mode. Update runs one of three modes by preset: the default sets a light breeze, preset 1 flips
 * direction every 480 updates spent inside, and preset 2 pushes harder at a fixed rate. Initialize
 * must run before Update, because it fetches the BlizzardManager.
 */
namespace MelneTia.Objects.GameObjects
{
    using MelneTia.Core;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Enemies;
    using MelneTia.Objects.Projectiles;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class WindStorm : Object2D
    {
        private Rectangle area;
        private Vector2 windSpeed = new Vector2(-1, 0);
        private int counter = 0;
        public int preset;
        private bool playerOnArea = false;
        private BlizzardManager blizzardManager;
        public float windIntensity = 1;
        public bool updateParticles;
        FMOD.Channel blizzard;
        public WindStorm(Rectangle area, int preset) : base(null)
        {
            this.area = area;
            this.preset = preset;
            SoundManager.CreateSound("ambience63Vento", "Content/Sound/NewFX/Ambiencia 63 vento.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // The sound starts at volume 0 and each mode sets its own level.
            blizzard=SoundManager.PlaySceneSoundFX("ambience63Vento", false);
            blizzard.setVolume(0);
        }

        public override void Initialize()
        {
            // Takes the first BlizzardManager found, so the scene must contain one.
            blizzardManager = Sandbox.Self.GetObjects<BlizzardManager>()[0];
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            switch(preset)
            {
                case 1:
                    UpdatePreset1();
                    break;
                case 2:
                    UpdatePreset2();
                    break;
                default:
                    DefaultSpeed();
                    break;
            }
            base.Update(gameTime);
        }

        private void UpdateParticleSpeed()
        {
            // Each particle's velocity is the shared direction scaled by its layer, so with
            // direction.X at -10.5 a layer-2 particle moves at -21.
            for(int i = 0; i < blizzardManager.particles.Count; ++i)
                blizzardManager.particles[i].velocity = blizzardManager.direction * blizzardManager.particles[i].layer;
        }

        private void DefaultSpeed()
        {
            blizzard.setVolume(0.1f);
            blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(-0.5f, 0.25f);
            blizzardManager.targetAlpha = 0.2f;
            // updateParticles is a one-shot request: speeds are recalculated once and the flag is
            // cleared.
            if (updateParticles)
            {
                UpdateParticleSpeed();
                updateParticles = false;
            
            }
        }

        private void UpdatePreset1()
        {
            // Contains needs the whole hero box inside the area, so a hero only partly inside
            // counts as outside.
            if(!area.Contains(Sandbox.Self.hero.collisionBounds) )
            {
                blizzard.setVolume(0.1f);
                // After the hero leaves, the direction steps back toward -0.5 by 0.25 per update,
                // and playerOnArea stays true until it arrives; from -10.5 that takes 40 updates.
                if(playerOnArea)
                {
                    blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(-0.5f, 0.25f);
                    blizzardManager.targetAlpha = 0.2f;
                    UpdateParticleSpeed();

                    if(blizzardManager.direction.X == -0.5f)
                        playerOnArea = false;
                }
                return;
            }
            blizzard.setVolume(0.7f);
            blizzardManager.targetAlpha = 0.45f;
            if (!Sandbox.Self.hero.currentState.name.Contains("hook"))
                Sandbox.Self.hero.Position += (windSpeed * windIntensity )*0.75f;
            if (windSpeed.X > 0)
                blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(10.5f*windIntensity, 0.25f);
            if (windSpeed.X < 0)
                blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(-10.5f*windIntensity, 0.25f);
            UpdateParticleSpeed();

            counter++;
            // counter only advances while the hero is inside, so the direction flips after 481
            // updates spent there.
            if(counter > 480)
            {
                counter = 0;
                SwitchDirection();
            }
            if(!playerOnArea)
                playerOnArea = true;
        }

        private void UpdatePreset2()
        {
            if (!area.Contains(Sandbox.Self.hero.collisionBounds))
            {
                
                if (playerOnArea)
                {
                    blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(-0.5f, 0.25f);
                    blizzardManager.targetAlpha = 0.2f;
                    UpdateParticleSpeed();

                    blizzard.setVolume(0.1f);
                    if (blizzardManager.direction.X == -0.5f)
                        playerOnArea = false;
                }
                return;
            }
            blizzard.setVolume(0.9f);
            blizzardManager.targetAlpha = 0.5f;
            // This push ignores windSpeed and windIntensity: it moves the hero left 1.3125 per
            // update, or 0.375 in a hook state.
            if (!Sandbox.Self.hero.currentState.name.Contains("hook"))
                Sandbox.Self.hero.Position.X-=1.3125f;
            else
                Sandbox.Self.hero.Position.X -=(0.375f);
            if (windSpeed.X > 0)
                blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(13.5f, 0.25f);
            if (windSpeed.X < 0)
                blizzardManager.direction.X = blizzardManager.direction.X.StepTowards(-13.5f, 0.25f);
            UpdateParticleSpeed();

            if (!playerOnArea)
                playerOnArea = true;
        }
        
        private void SwitchDirection()
        {
            
            // Any value other than exactly 1 becomes 1, so the direction toggles between -1 and 1.
            if(windSpeed.X == 1)
                windSpeed.X = -1;
            else
                windSpeed.X = 1;
        }

        public override void CalculateCollisionBounds()
        {
            
        }
    }
}

/*
 * Draws the hero's hearts, energy cells and air meter from the live hero in Sandbox each frame,
 * and runs a red flash on the energy cells that MissingEnergy names. Update only fades that flash
 * toward white. Draw reads hero state directly and holds the air-meter smoothing and blink
 * counters, so those advance once per draw. Nothing is drawn while a Scoreboard is in the HUD
 * list.
 */
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Scenes;

namespace MelneTia.HUD
{
    class HeroHud
    {
        private Texture2D heartContainer;
        private Texture2D energyContainer;
        private Texture2D energyPoint;

        private Texture2D airContainer;
        private Texture2D airPoint;

        /// <summary>
        /// These are quarter-heart pieces, layered to build a heart from 1 to 4 quarters.
        /// </summary>
        Texture2D[] heartParts = new Texture2D[4];

        int energyRequiredFeedback = 0;
        Vector3 tempColor = Vector3.Zero;
        Color color;
        float drawAir = 0;
        float airPointAlpha = 0;
        int counterAir = 0;

        public HeroHud()
        {
            for (int i = 0; i < 4; i++)
            {
                heartParts[i] = Loader.LoadTexture("Hud/HUD_coracao_" + (i + 1),Loader.ContentGroup.HUD);
            }
            
            heartContainer = Loader.LoadTexture("Hud/HUD_coracao_socket", Loader.ContentGroup.HUD);

            energyContainer = Loader.LoadTexture("Hud/HUD_energia_socket", Loader.ContentGroup.HUD);
            energyPoint = Loader.LoadTexture("Hud/HUD_energia_ponto", Loader.ContentGroup.HUD);

            airContainer = Loader.LoadTexture("Hud/air_empty", Loader.ContentGroup.HUD);
            airPoint = Loader.LoadTexture("Hud/air_full", Loader.ContentGroup.HUD);
        }
        public void MissingEnergy(int energy)
        {
            // Energy containers up to this count are tinted until the flash fades.
            energyRequiredFeedback = energy;
            color = new Color(255, 75, 75);
            airPointAlpha = 1;
            tempColor = color.ToVector3();
        }

        float globalAirAlpha = 0;

        public void Update()
        {
            if (energyRequiredFeedback != 0)
            {
                tempColor = Vector3.Lerp(tempColor, Vector3.One, 0.03f);
                color = new Color(tempColor);
                // Red is already 1, so green is checked instead: starting from 75/255, the gap to
                // white shrinks 3% per update and takes about 104 updates to pass 0.97.
                if (tempColor.Y > 0.97f)
                {
                    energyRequiredFeedback = 0;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (IsScoreboardShowing())
                return;
            // maxHP counts quarters, so 12 HP gives three containers.
            for (int i = 0; i < (Sandbox.Self.hero.maxHP / 4); i++)
            {
                spriteBatch.Draw(heartContainer, new Vector2(8 + (19 * i), 8), Color.White);
            }
            for (int i = 0; i < Sandbox.Self.hero.currentHP; i++)
            {
                // Quarter i goes into slot i/4: 6 HP fills slot 0 with all four pieces and slot 1
                // with pieces 1 and 2.
                spriteBatch.Draw(heartParts[(i%4)], new Vector2(8 + (19 * (i/4)), 8), Color.White);
            }
            for (int i = 0; i < Sandbox.Self.hero.maxEnergy; i++)
            {
                if (i < energyRequiredFeedback)
                {
                    spriteBatch.DrawCentered(energyContainer, new Vector2(27 + (19 * i), 27), color);
                }
                else
                {
                    spriteBatch.DrawCentered(energyContainer, new Vector2(27 + (19 * i), 27));
                }
            }
            for (int i = 0; i < Sandbox.Self.hero.energy; i++)
            {
                // Alpha is energy minus the index, so only a fractional part of energy dims the
                // last point.
                spriteBatch.DrawCentered(energyPoint, new Vector2(27 + (19 * i), 27), Color.White * (Sandbox.Self.hero.energy-i));
            }
            if (Sandbox.Self.hero.isShieldUpgradeAvaible)
            {
                drawAir = drawAir.StepTowards(((float)Sandbox.Self.hero.CurrentAir / (float)Sandbox.Self.hero.MaxAir),0.01f);
                for (int i = 0; i < 4; i++)
                {
                    // Each of the four bubbles takes a quarter of the smoothed ratio: at 0.6, air
                    // is 2.4, 1.4, 0.4 and -0.6, so bubble 2 is faint and bubble 3 is empty.
                    float air = drawAir*4;
                    air -= i;
                    if (i == 0)
                    {
                        // Only the first bubble drives the blink, which then applies to all four
                        // points: below 0.5 it cycles 8 counts with 5 visible, and below 1 it
                        // cycles 16 counts with 12 visible.
                        if (air < 0.5f)
                        {
                            counterAir++;
                            airPointAlpha = counterAir > 5 ? 0 : 1;
                            counterAir = counterAir >= 8 ? 0 : counterAir;
                        }
                        else if (air < 1f)
                        {
                            counterAir++;
                            airPointAlpha = counterAir > 12 ? 0 : 1;
                            counterAir = counterAir >= 16 ? 0 : counterAir;
                        }
                        else
                        {
                            counterAir = 0;
                            airPointAlpha = 1;
                        }
                    }
                    // This fade runs inside the loop, so globalAirAlpha takes four 4% steps per
                    // draw. It rises while air is below max or while PointCastWater reports true
                    // for the hero's top-center point.
                    if (Sandbox.Self.hero.CurrentAir < Sandbox.Self.hero.MaxAir || Sandbox.Self.PointCastWater(new Point(Sandbox.Self.hero.collisionBounds.Center.X, Sandbox.Self.hero.collisionBounds.Top)))
                    {
                        globalAirAlpha = MathHelper.Lerp(globalAirAlpha, 1, 0.04f);
                    }
                    else
                    {
                        globalAirAlpha = MathHelper.Lerp(globalAirAlpha, 0, 0.04f);
                    }
                    if (globalAirAlpha > 0.01f)
                    {
                        spriteBatch.Draw(airContainer, new Vector2(88 + (19 * i), 41), Color.White * globalAirAlpha);
                        spriteBatch.Draw(airPoint, new Vector2(88 + (19 * i), 41), Color.White * air * globalAirAlpha * airPointAlpha);
                    }
                }
            }
        }

        private bool IsScoreboardShowing()
        {
            // The presence of a Scoreboard is the only signal for hiding these stats.
            int count = Sandbox.Self.hud.hudParts.Count;
            for (int i = 0; i < count; i++)
            {
                if (Sandbox.Self.hud.hudParts[i] is Scoreboard)
                    return true;
            }
            return false;
        }
    }
}

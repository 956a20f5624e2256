/*
 * Runs at most one cutscene at a time through static state. A trigger stores the cutscene in
 * CurrentCutScene, and Update advances it every frame until it reports cutSceneEnded, then clears
 * it and calls its OnCutsceneEnd. The same Update slides the letterbox bars in while a cutscene
 * runs and out afterward. The draw methods pass through to the cutscene. Initialize must run
 * first, since the bar texture is loaded there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Engine.Core
{
    class CutSceneManager
    {
        public static Cutscene CurrentCutScene;
        
        public static bool onCutScene
        {
            get {
                // Both triggers check this, so a trigger while a cutscene runs returns false and
                // changes nothing.
                return CurrentCutScene != null;
            }
        }

        public static bool HeroCanBlink
        {
            get
            {
                if (CurrentCutScene == null)
                    return true;
                return CurrentCutScene.heroCanBlink;
            }
        }

        static Texture2D texture;
        static float pos;
        public static bool showCinemaBars;

        public static void Initialize()
        {
            texture = Loader.LoadTexture("cinema");
            pos = 0;
        }

        public static void Update(GameTime gameTime)
        {
            if (CurrentCutScene != null)
            {
                if (CurrentCutScene.cutSceneEnded)
                {
                    // The cutscene's switch is cleared and CurrentCutScene nulled before
                    // OnCutsceneEnd runs, so that callback already sees no active cutscene and may
                    // trigger another.
                    Cutscene c = CurrentCutScene;
                    SwitchManager.local.SetSwitch(c.Name, false);
                    CurrentCutScene = null;
                    c.OnCutsceneEnd();
                } else
                {
                    CurrentCutScene.Update(gameTime);
                    // pos eases 8% of the way toward the bar texture's height per frame, and back
                    // toward 0 when idle; showCinemaBars stays set, so the bars keep drawing while
                    // they slide away.
                    pos = MathHelper.Lerp(pos, texture.Height, 0.08f);
                }
            }
            else
            {
                pos = MathHelper.Lerp(pos, 0, 0.08f);
            }

        }

        public static void PostUpdate()
        {
            if (CurrentCutScene != null)
            {
                CurrentCutScene.PostUpdate();
            }
        }

        public static bool TriggerCutscene(String eventName, Rectangle area)
        {
            if (!onCutScene)
            {
                // Resolves eventName to a Cutscene type in this namespace by reflection; with
                // throwOnError true an unknown name throws instead of yielding null.
                Type cutsceneType = Type.GetType("MelneTia.Engine.Core." + eventName, true);
                MelneTia.Objects.Hero hero = Sandbox.Self.hero;
                hero.ChangeState("idle", false);
                hero.Velocity = Vector2.Zero;
                hero.HookshotInstance = null;
                hero.ApplyGravity = true;
                // Both switches are set before the instance is built, so the cutscene's
                // constructor already sees them.
                SwitchManager.local.SetSwitch(eventName, true);
                SwitchManager.local.SetSwitch(eventName + "Happened", true);
                // The type needs a constructor taking a Rectangle and a String, in that order.
                CurrentCutScene = (Cutscene)Activator.CreateInstance(cutsceneType, new Object[]
                {
                    area,
                    eventName
                });
                showCinemaBars = CurrentCutScene.ShowCinemaBars;
                return true;
            }
            return false;
        }

        public static bool TriggerCutscene(Cutscene cutscene)
        {
            if (!onCutScene)
            {
                MelneTia.Objects.Hero hero = Sandbox.Self.hero;
                if (hero != null)
                {
                    hero.ChangeState("idle", false);
                    hero.KillHookshot();
                    // Gravity is turned back on only when the world is not 8 and the stage is not
                    // 1.
                    if (Sandbox.Self?.currentWorld != 8 && Sandbox.Self?.currentStage != 1)
                        hero.ApplyGravity = true;
                }
                String s = cutscene.Name;
                CurrentCutScene = cutscene;
                SwitchManager.local.SetSwitch(s, true);
                SwitchManager.local.SetSwitch(s + "Happened", true);
                showCinemaBars = CurrentCutScene.ShowCinemaBars;
                return true;
            }
            return false;
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (showCinemaBars)
            {
                // The top bar starts a full texture height above the screen and drops by pos,
                // while the bottom one rises from y=360, so at pos equal to the texture height
                // both are fully in view.
                spriteBatch.Draw(texture, new Vector2(0, -texture.Height + pos), Color.White);
                spriteBatch.Draw(texture, new Vector2(0, 360 - pos), Color.White);
            }
            if (CurrentCutScene != null)
                CurrentCutScene.Draw(spriteBatch);
        }

        public static void DrawInHUD(SpriteBatch spriteBatch)
        {
            if (CurrentCutScene != null)
                CurrentCutScene.DrawInHUD(spriteBatch);
        }

        public static void DrawCinemaBars(SpriteBatch spriteBatch)
        {
            if (showCinemaBars)
            {
                spriteBatch.Draw(texture, new Vector2(0, -texture.Height + pos), Color.White);
                spriteBatch.Draw(texture, new Vector2(0, 360 - pos), Color.White);
            }
        }
    }
}

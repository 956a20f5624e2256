using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Core.SceneManagement
{
    public abstract class SceneBase
    {
        // Cortina que cobre a tela na transicao; drawAlpha 1 = tela coberta, 0 = cena visivel
        protected Texture2D lameTransition;
        public float drawAlpha = 1f;
        public float transitionSpeed = 0.05f;
        public bool transitioningIn;
        public bool transitioningOut;
        public Action OnFinishTransitionOut;

        protected SceneBase()
        {
            lameTransition = Loader.LoadTexture("lame_transition", Loader.ContentGroup.PERSISTENT);
        }

        public abstract void Start(params int[] parameters);

        public abstract void Update(GameTime gameTime);

        public abstract void Draw(SpriteBatch spriteBatch);

        public virtual void Terminate(bool releaseSounds, SceneBase nextScene = null)
        {
            if (releaseSounds)
            {
                SoundManager.ReleaseSounds();
            }
        }

        // Abre a cortina ao entrar e fecha ao sair; devolve true enquanto a transicao corre
        public bool UpdateTransition()
        {
            if (transitioningIn)
            {
                drawAlpha -= transitionSpeed;
                if (drawAlpha <= 0)
                {
                    drawAlpha = 0;
                    transitioningIn = false;
                }
                return true;
            }
            if (transitioningOut && drawAlpha < 1)
            {
                drawAlpha += transitionSpeed;
                if (drawAlpha >= 1)
                {
                    drawAlpha = 1;
                    if (OnFinishTransitionOut != null)
                    {
                        OnFinishTransitionOut();
                    }
                }
                return true;
            }
            return false;
        }

        public virtual void DrawOverlay(SpriteBatch spriteBatch)
        {
            if (drawAlpha <= 0)
            {
                return;
            }
            spriteBatch.Begin();
            spriteBatch.Draw(lameTransition, new Vector2((int)(-1800 * (1 - drawAlpha)), 0), Color.White);
            spriteBatch.End();
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Core.SceneManagement
{
    public static class SceneManager
    {
        public static SceneBase current;

        // A troca e imediata: a cena anterior termina antes da nova comecar
        public static void SetScene(SceneBase scene, bool disposeContent = true, bool releaseSounds = true, params int[] parameters)
        {
            SceneBase last = current;
            if (last != null)
            {
                last.Terminate(releaseSounds, scene);
                if (disposeContent)
                {
                    Loader.Dispose(Loader.ContentGroup.LEVEL);
                }
            }
            current = scene;
            scene.Start(parameters);
        }

        public static void Update(GameTime gameTime)
        {
            if (current != null)
            {
                current.Update(gameTime);
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (current != null)
            {
                current.Draw(spriteBatch);
            }
        }
    }
}

// Stand-in for IndependentResolutionRendering.Resolution, the public resolution-independence snippet:
// keeps the window (real) and game (virtual) sizes, applies the window size through the
// GraphicsDeviceManager and scales the virtual screen into a letterboxed viewport.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndependentResolutionRendering
{
    public static class Resolution
    {
        private static GraphicsDeviceManager _device;
        private static int _width = 800;
        private static int _height = 600;
        private static int _virtualWidth = 800;
        private static int _virtualHeight = 600;
        private static bool _fullScreen;
        private static Matrix _scaleMatrix = Matrix.Identity;
        private static Viewport _viewport;

        public static void Initialize(Game game)
        {
            _device = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
            _width = _device.PreferredBackBufferWidth;
            _height = _device.PreferredBackBufferHeight;
            _fullScreen = _device.IsFullScreen;
            ApplyResolutionSettings();
        }

        public static void SetResolution(int width, int height, bool fullScreen)
        {
            _width = width;
            _height = height;
            _fullScreen = fullScreen;
            ApplyResolutionSettings();
        }

        public static void SetVirtualResolution(int width, int height)
        {
            _virtualWidth = width;
            _virtualHeight = height;
            UpdateViewport();
        }

        public static Matrix GetTransformationMatrix()
        {
            return _scaleMatrix;
        }

        // Clears the whole window to black and leaves the letterboxed viewport set for drawing.
        public static void BeginDraw()
        {
            GraphicsDevice device = _device.GraphicsDevice;
            PresentationParameters parameters = device.PresentationParameters;
            device.Viewport = new Viewport(0, 0, parameters.BackBufferWidth, parameters.BackBufferHeight);
            device.Clear(Color.Black);
            device.Viewport = _viewport;
        }

        private static void ApplyResolutionSettings()
        {
            _device.PreferredBackBufferWidth = _width;
            _device.PreferredBackBufferHeight = _height;
            _device.IsFullScreen = _fullScreen;
            _device.ApplyChanges();
            UpdateViewport();
        }

        private static void UpdateViewport()
        {
            PresentationParameters parameters = _device.GraphicsDevice.PresentationParameters;
            int backWidth = parameters.BackBufferWidth;
            int backHeight = parameters.BackBufferHeight;
            float aspect = (float)_virtualWidth / _virtualHeight;
            int width = backWidth;
            int height = (int)(width / aspect + 0.5f);
            if (height > backHeight)
            {
                height = backHeight;
                width = (int)(height * aspect + 0.5f);
            }
            _viewport = new Viewport((backWidth - width) / 2, (backHeight - height) / 2, width, height);
            _scaleMatrix = Matrix.CreateScale((float)width / _virtualWidth, (float)height / _virtualHeight, 1f);
        }
    }
}

/*
 * Keeps one shared list of every render target created through RegisterNewRenderTarget so that all
 * of them can be released together; the single instance is created lazily on first access to
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MelneTia.src.Engine
{
    internal class RenderTargetCollector
    {
        private static RenderTargetCollector _instance;

        public static RenderTargetCollector Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RenderTargetCollector();
                }

                return _instance;
            }
        }

        private List<RenderTarget2D> _renderTargets = new List<RenderTarget2D>();

        public RenderTarget2D RegisterNewRenderTarget(GraphicsDevice graphics, int width, int height)
        {
            var t = new RenderTarget2D(graphics, width, height);
            _renderTargets.Add(t);
            return t;
        }

        public void DisposeRenderTargets()
        {
            // Walks from the last index down, so each RemoveAt leaves the earlier indices valid;
            // an empty list skips the loop, and targets registered afterwards go into the same,
            // now empty, list.
            var i = _renderTargets.Count() - 1;
            for (int j = i; j >= 0; j--)
            {
                _renderTargets[j].Dispose();
                _renderTargets.RemoveAt(j);
            }
        }
    }
}

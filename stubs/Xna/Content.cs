// A stand-in for the XNA Framework 3.1 content pipeline (Microsoft.Xna.Framework.Content), which no
// registry serves and which needs Windows. Island's art is missing, so every asset is a blank
// placeholder named by its asset: an Effect, a 1×1 Texture2D, or a Model of one mesh with one part
// and no triangles.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly Game game;
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public string RootDirectory { get; set; }

        internal ContentManager(Game game) { this.game = game; }

        /// <summary>
        /// Gives the same object for the same asset name.
        /// </summary>
        public T Load<T>(string assetName)
        {
            if (!loaded.TryGetValue(assetName, out object asset))
                loaded[assetName] = asset = Placeholder(typeof(T), assetName);
            return (T)asset;
        }

        object Placeholder(Type type, string assetName)
        {
            if (type == typeof(Effect))
                return new Effect(game.GraphicsDevice, assetName);
            if (type == typeof(Texture2D))
                return new Texture2D(game.GraphicsDevice, assetName, 1);
            if (type == typeof(Model))
                return new Model(game.GraphicsDevice);
            throw new NotSupportedException("no placeholder for " + type.Name + " " + assetName);
        }
    }
}

// Stand-in for the engine's sprite atlas (UnityEngine.U2D.SpriteAtlas) and for textures read from bundles: in a bundle an
// atlas is a ".spriteatlas" text file, one sprite a line "name [x y width height]", and a ".png" a Texture2D of its size.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> m_Sprites = new List<Sprite>();
        /// <summary>A copy of the named sprite, as the engine gives, or null.</summary>
        public Sprite GetSprite(string name)
        {
            var s = m_Sprites.Find(x => x.name == name);
            return s != null ? Instantiate(s) : null;
        }

        internal static SpriteAtlas Read(string name, string text)
        {
            var atlas = new SpriteAtlas { name = name };
            foreach (var line in text.Split('\n'))
            {
                var f = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                var r = f.Length >= 5 ? new Rect(P(f[1]), P(f[2]), P(f[3]), P(f[4])) : new Rect();
                atlas.m_Sprites.Add(new Sprite { name = f[0], rect = r });
            }
            return atlas;
        }
        static float P(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}

namespace UnityEngine
{
    public partial class Texture2D
    {
        /// <summary>A PNG file's texture: its width and height from the header.</summary>
        internal static Texture2D ReadPng(string name, byte[] bytes)
        {
            int W(int at) => bytes.Length >= at + 4 ? bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3] : 0;
            return new Texture2D(W(16), W(20)) { name = name };
        }
    }
}

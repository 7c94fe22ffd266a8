// Stand-in for the Unity engine (UnityEngine): assets and Resources.Load (text from the copied Resources folder, blank placeholders for art and audio).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue((typeof(T), path), out var done)) return (T)done;
            Object asset;
            // Unity gives null when the path holds no asset; here only missing text and GameObject
            // or component types give null, and other types get a blank instance for any path,
            // with fixed sizes (textures 64 by 64, clips one second).
            if (typeof(T) == typeof(TextAsset))
            {
                asset = null;
                foreach (var ext in new[] { "", ".txt", ".json", ".bytes" })
                {
                    var file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file)) { asset = new TextAsset(File.ReadAllText(file)); break; }
                }
                if (asset == null) return null;
            }
            else if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T))) return null;
            else asset = (Object)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            loaded[(typeof(T), path)] = asset;
            return (T)asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public virtual int width { get { return 64; } }
        public virtual int height { get { return 64; } }
    }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        Texture2D _texture;
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D { name = name }); } }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            color = source.color;
        }

        internal Material() { }

        public void Lerp(Material start, Material end, float t) { color = Color.Lerp(start.color, end.color, t); }
    }

    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    [Serializable]
    public class AnimationCurve { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

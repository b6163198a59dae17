// Stand-in for the Unity engine: the rendering, animation and audio types the scripts touch. Nothing
// is drawn or played: materials keep the values set on them, an animator keeps its last trigger,
// a trail counts the points it would draw.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// There are no shaders here.
        /// </summary>
        public static Shader Find(string name) => null;

        public bool isSupported => false;
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void CopyPropertiesFromMaterial(Material source)
        {
            mainTexture = source.mainTexture;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public void SetColor(string name, Color value) => _properties[name] = value;
        public Color GetColor(string name) => _properties.TryGetValue(name, out var value) ? (Color) value : Color.clear;
        public void SetFloat(string name, float value) => _properties[name] = value;
        public void SetVector(string name, Vector4 value) => _properties[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        [NonSerialized] private Vector3 _last;

        public int positionCount { get; private set; }

        public void Clear()
        {
            positionCount = 0;
        }

        internal void Record()
        {
            if (positionCount == 0 || transform.position != _last)
            {
                positionCount++;
                _last = transform.position;
            }
        }
    }

    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The last trigger set, as the animation it starts would show.
        /// </summary>
        [NonSerialized] public string LastTrigger;

        public void SetTrigger(string name)
        {
            LastTrigger = name;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }
}

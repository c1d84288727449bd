// Stand-in for UnityEngine.Material: a holder of the colours, floats, textures and keywords set on it; no
// shader runs. A new Material() is the blank placeholder for missing art.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string MainColorName = "_Color";
        private const string MainTextureName = "_MainTex";

        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>
        /// Unity has no parameterless Material constructor; here it gives a material with no shader
        /// and no properties set.
        /// </summary>
        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get
            {
                return GetColor(MainColorName);
            }
            set
            {
                SetColor(MainColorName, value);
            }
        }

        public Texture mainTexture
        {
            get
            {
                return GetTexture(MainTextureName);
            }
            set
            {
                SetTexture(MainTextureName, value);
            }
        }

        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;

        /// <summary>
        /// True only once a value has been set under the name; Unity asks the shader, which
        /// declares its properties before any are set.
        /// </summary>
        public bool HasProperty(string name)
        {
            return colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture value) ? value : null;
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }
    }
}

// Stand-in for Unity's UnityEngine.Material: a shader and the property values set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		readonly HashSet<string> keywords = new HashSet<string>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> kv in source.properties)
				properties[kv.Key] = kv.Value;
			keywords.UnionWith(source.keywords);
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; } = 2000;

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		T Get<T>(string key, T fallback)
		{
			object v;
			return properties.TryGetValue(key, out v) && v is T ? (T)v : fallback;
		}

		static string Key(int nameID)
		{
			return Shader.IDToName(nameID);
		}

		/// <summary>
		/// Unity answers whether the material's shader declares the property. This stub answers
		/// only whether a value has been set on this material, by a Set call or by copying it from
		/// a source material.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return properties.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
		public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Key(nameID), value); }
		public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_ST_scale"] = scale; }
	}
}

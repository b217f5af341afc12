// Stand-in for Unity's UnityEngine.Shader: a named shader; property names map to ids; global values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly List<string> idNames = new List<string>();
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public int renderQueue { get; set; } = 2000;

		public bool isSupported
		{
			get { return true; }
		}

		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || !Alive(s))
			{
				s = new Shader(name);
				found[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				id = idNames.Count;
				idNames.Add(name);
				ids[name] = id;
			}
			return id;
		}

		internal static string IDToName(int id)
		{
			return id >= 0 && id < idNames.Count ? idNames[id] : "#" + id;
		}

		public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
		public static void SetGlobalFloat(int nameID, float value) { globals[IDToName(nameID)] = value; }
		public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
		public static void SetGlobalColor(int nameID, Color value) { globals[IDToName(nameID)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { globals[IDToName(nameID)] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
		public static void SetGlobalTexture(int nameID, Texture value) { globals[IDToName(nameID)] = value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[name] = value; }
		public static void SetGlobalInt(string name, int value) { globals[name] = (float)value; }

		public static float GetGlobalFloat(string name)
		{
			object v;
			return globals.TryGetValue(name, out v) && v is float ? (float)v : 0f;
		}

		public static Color GetGlobalColor(string name)
		{
			object v;
			return globals.TryGetValue(name, out v) && v is Color ? (Color)v : Color.clear;
		}

		public static Vector4 GetGlobalVector(string name)
		{
			object v;
			return globals.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero;
		}

		public static void EnableKeyword(string keyword) { globals["keyword:" + keyword] = true; }
		public static void DisableKeyword(string keyword) { globals.Remove("keyword:" + keyword); }
		public static bool IsKeywordEnabled(string keyword) { return globals.ContainsKey("keyword:" + keyword); }
	}
}

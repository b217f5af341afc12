// Stand-in for Unity's UnityEngine.Shader: a named shader; property names map to ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly List<string> idNames = new List<string>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// <summary>
		/// Any name yields a shader here; Unity's Find returns null for an unknown name.
		/// </summary>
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
	}
}

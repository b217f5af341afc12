// Stand-in for Unity's UnityEngine.AnimatorStateInfo: the state an Animator was last told to play, with its tag.
namespace UnityEngine
{
	/// <summary>
	/// normalizedTime stays 1 and length 0, unlike Unity, which gives the state's progress and
	/// duration.
	/// </summary>
	public struct AnimatorStateInfo
	{
		readonly string stateName;
		readonly float stateSpeed;
		readonly string stateTag;

		internal AnimatorStateInfo(string name, float speed, string tag = null)
		{
			stateName = name ?? "";
			stateSpeed = speed;
			stateTag = tag;
		}

		internal static int Hash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "")
					h = (h ^ c) * 16777619;
				return h;
			}
		}

		public bool IsName(string name)
		{
			int dot = name.LastIndexOf('.');
			return (dot < 0 ? name : name.Substring(dot + 1)) == stateName;
		}

		public bool IsTag(string tag)
		{
			return tag == stateTag;
		}

		public int fullPathHash
		{
			get { return Hash(stateName); }
		}

		public float normalizedTime
		{
			get { return 1f; }
		}

		public float length
		{
			get { return 0f; }
		}
	}
}

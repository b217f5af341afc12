using UnityEngine;

namespace TalviNia.Tags
{
	// Class: RagTag
	//
	// Names the GameObject it sits on, so that the tagged fields and methods
	// ([RagTag], [RagTagButton], [RagTagEvent]) of a screen or component above
	// it can find it.
	//
	public class RagTag : MonoBehaviour
	{
		public string m_Tag;

		public static RagTag Add(GameObject go, string tag)
		{
			RagTag ragTag = go.AddComponent<RagTag>();
			ragTag.m_Tag = tag;
			return ragTag;
		}
	}
}

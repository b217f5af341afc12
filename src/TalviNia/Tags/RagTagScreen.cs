using UnityEngine;

namespace TalviNia.Tags
{
	// Class: RagTagScreen
	//
	// A screen whose tagged fields and buttons are bound as soon as it wakes.
	//
	public class RagTagScreen : UIScreen
	{
		public virtual void Awake()
		{
			BindRagTags();
		}
	}
}

using UnityEngine;

namespace TalviNia.Tags
{
	// Class: RagTagAssembler
	//
	// A RagTagCollection that, when it wakes, binds the tagged fields and
	// methods of the components on its GameObject (and of the untagged-scope
	// components below it) to the tagged objects of its hierarchy.
	//
	public class RagTagAssembler : RagTagCollection
	{
		private bool assembled;

		protected override void Awake()
		{
			base.Awake();
			Assemble();
		}

		public void Assemble()
		{
			if (assembled)
			{
				return;
			}
			assembled = true;
			BindAll(gameObject);
		}
	}
}

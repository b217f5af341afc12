/*
 * ScriptableObject asset holding a reorderable list of tutorial effect entries.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Lornetro
{
		[Serializable]
		public class FXTutorialPackage : ScriptableObject
		{
				[ReorderableList()]
				public List<VFXTutInfo> effects;
		}
}

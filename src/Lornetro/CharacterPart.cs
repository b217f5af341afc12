using UnityEngine;

namespace Lornetro
{
    /// <summary>
    /// A part of a character's model (an asset under CharacterParts), loaded through the scriptable object database.
    /// </summary>
    public class CharacterPart : ScriptableObject
    {
    }
}

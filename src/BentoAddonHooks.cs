using UnityEngine;

/// <summary>
/// Bento's hooks for add-on modules; the game registers it with the other Bento services.
/// </summary>
public class BentoAddonHooks : MonoBehaviour
{
}

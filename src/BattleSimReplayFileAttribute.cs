/*
 * Marker PropertyAttribute with no members, used to tag serialized fields.
 */
using UnityEngine;

public class BattleSimReplayFileAttribute : PropertyAttribute
{
}

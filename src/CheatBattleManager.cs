/*
 * An empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using blackcomb.common.services.players;
using Lornetro;

public class CheatBattleManager : MonoBehaviour
{

  
}

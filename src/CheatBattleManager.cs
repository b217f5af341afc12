using UnityEngine;
using blackcomb.common.services.players;
using blackcomb.common.services.battle;
using Lornetro;
using blackcomb.common.services.items;

public class CheatBattleManager : MonoBehaviour
{

  
}

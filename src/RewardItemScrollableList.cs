/*
 * A list type that adds nothing to ScrollableList's behaviour.
 */
using UnityEngine;

public class RewardItemScrollableList : ScrollableList
{

}

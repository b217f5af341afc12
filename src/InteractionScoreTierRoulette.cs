using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InteractionScoreTierRoulette
{
    // results of the roulette at each rotation (current -> forward)
    public List<int> results;
}

using System;
using UnityEngine;

[Serializable]
public class InteractionScoreTierRouletteBar
{
    // range of good and perfect. x is start then y is end, percents in decimal 0-1
    public Vector2 good;
    public Vector2 perfect;
}

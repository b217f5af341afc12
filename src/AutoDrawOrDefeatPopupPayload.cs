using System;
using TalviNia;
using UnityEngine;
using TalviNia.Tags;
using Lornetro;
using JalleMex;

public class AutoDrawOrDefeatPopupPayload : ScreenModelPayload
{
    public int turnsLeft;
    public TimeSpan remainingTime;
}

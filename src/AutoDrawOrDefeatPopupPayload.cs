/*
 * Data handed to a popup: its type, the turns left and the remaining time.
 */
using System;
using TalviNia;
using UnityEngine;
using TalviNia.Tags;
using Lornetro;
using JalleMex;

public class AutoDrawOrDefeatPopupPayload : ScreenModelPayload
{
    public PopupType PopupType;
    public int turnsLeft;
    public TimeSpan remainingTime;
}

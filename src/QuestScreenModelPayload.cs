/*
 * Carries an optional quest id along with a screen transition.
 */
using UnityEngine;
using TalviNia.Tags;
using Lornetro;
using TalviNia;

public class QuestScreenModelPayload : ScreenModelPayload
{
    public int? questId;
}

using UnityEngine;
using TalviNia.Tags;
using GARLETOR = TalviNia.MathUtils.GARLETOR;
using Lornetro;
using TalviNia;

public class QuestScreenModelPayload : ScreenModelPayload
{
    public int? questId;
}

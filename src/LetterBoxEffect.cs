/*
 * Reference-counts letterbox requests per Trigger and swaps the letterBoxOn and letterBoxOff
 * objects to match. Enable adds a count and shows the letterbox. Disable removes a count and
 * restores the off state only once every trigger's count is zero.
 */
using System.Collections.Generic;
using TalviNia.Tags;
using UnityEngine;

public partial class LetterBoxEffect : MonoBehaviour
{
    [RagTag("LetterBoxer")]
    public GameObject letterBoxOn;

    [RagTag("LetterBoxOff")]
    public GameObject letterBoxOff;

    public bool IsLetterboxing
    {
        get
        {
            int referenceCount = TotalReferences();
            return referenceCount > 0;
        }
    }

    public LetterBoxEffect()
    {
        countReferences = new Dictionary<Trigger, int>();
    }

    public void Enable(Trigger triggerType)
    {
        AddReference(triggerType);
        // The count still grows on repeated Enable calls, but the objects are toggled only on the
        // first.
        if (!letterBoxOn.activeSelf)
        {
            letterBoxOn.SetActive(value: true);
            letterBoxOff.SetActive(value: false);
        }
    }

    public void Disable(Trigger triggerType)
    {
        RemoveReference(triggerType);
        int referenceCount = TotalReferences();
        // With Enable(A), Enable(B), Disable(A), the total stays at 1, so the letterbox remains
        // on.
        if (letterBoxOn.activeSelf && referenceCount == 0)
        {
            letterBoxOn.SetActive(value: false);
            letterBoxOff.SetActive(value: true);
        }
    }

    public void AddReference(Trigger triggerType)
    {
        if (countReferences.ContainsKey(triggerType))
        {
            countReferences[triggerType]++;
        }
        else
        {
            countReferences.Add(triggerType, 1);
        }
    }

    public void RemoveReference(Trigger triggerType)
    {
        // Counts stop at zero, so extra Disable calls neither go negative nor cancel out a later
        // Enable.
        if (countReferences.ContainsKey(triggerType) && countReferences[triggerType] > 0)
        {
            countReferences[triggerType]--;
        }
    }

    /// <summary>
    /// Sums every trigger's count; keys that have dropped to zero add nothing.
    /// </summary>
    public int TotalReferences()
    {
        int total = 0;
        foreach (KeyValuePair<Trigger, int> countReference in countReferences)
        {
            total += countReference.Value;
        }
        return total;
    }
}

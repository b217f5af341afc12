using System.Collections.Generic;
using UnityEngine;

// Class: UIDecorator
//
// Fills part of a UI element (a store item, a popup) from the meta data of
// what it shows: a purchase item, an offer, a result.
//
public abstract class UIDecorator : MonoBehaviour
{
    public abstract void Decorate(Dictionary<string, object> metaData);
}

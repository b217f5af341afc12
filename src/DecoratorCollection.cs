using System.Collections.Generic;
using UnityEngine;

// Class: DecoratorCollection
//
// Hands the same meta data to every UIDecorator of an element.
//
public class DecoratorCollection : MonoBehaviour
{
    public void Apply(Dictionary<string, object> metaData)
    {
        foreach (UIDecorator decorator in GetComponentsInChildren<UIDecorator>(true))
        {
            decorator.enabled = true;
            decorator.Decorate(metaData);
        }
    }
}

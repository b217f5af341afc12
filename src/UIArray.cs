using System;
using System.Collections.Generic;
using UnityEngine;

// Class: UIArray
//
// Makes one copy of its template under itself per item of a list, and lets the
// caller fill each copy from its item. A new generation replaces the last.
//
public class UIArray : MonoBehaviour
{
    public GameObject template;
    public GameObject[] elements = new GameObject[0];

    public void Generate<T>(IEnumerable<T> items, Action<T, GameObject> configure)
    {
        ClearGeneration();

        if (template == null || items == null)
        {
            return;
        }

        List<GameObject> generated = new List<GameObject>();
        foreach (T item in items)
        {
            GameObject element = Instantiate(template, transform);
            element.name = template.name + " " + generated.Count;
            element.SetActive(true);
            generated.Add(element);
            if (configure != null)
            {
                configure(item, element);
            }
        }
        elements = generated.ToArray();
        if (template.transform.parent == transform)
        {
            template.SetActive(false);
        }
    }

    public void ClearGeneration()
    {
        foreach (GameObject element in elements)
        {
            if (element != null && element != template)
            {
                element.SetActive(false);
                Destroy(element);
            }
        }
        elements = new GameObject[0];
    }
}

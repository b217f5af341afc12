/*
 * Static helpers for walking GameObject hierarchies: activating a whole subtree, finding
 * descendants by name or ancestors by component, collecting objects by layer, and clearing a
 * grid's children. The searches recurse depth-first through Transform children and return the
 * first match. With duplicate names, the result therefore depends on child order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectHelpers
{
    /// <summary>
    /// Sets each object in the subtree explicitly, not only the root, so children left inactive are
    /// switched too.
    /// </summary>
    public static void SetActiveRecursively(GameObject obj, bool active)
    {
        obj.SetActive(active);

        foreach (Transform child in obj.transform)
        {
            SetActiveRecursively(child.gameObject, active);
        }
    }

    /// <summary>
    /// Searches descendants only, never parentGo itself. Each child's whole subtree is searched
    /// before its next sibling. So if child A has a descendant named X and a later sibling is also
    /// named X, A's descendant is returned.
    /// </summary>
    public static GameObject FindChildRecursively(GameObject parentGo, string childName)
    {
        for (int i = 0; i < parentGo.transform.childCount; i++)
        {
            Transform childTransform = parentGo.transform.GetChild(i);
            if (childTransform.gameObject.name.Equals(childName))
            {
                return childTransform.gameObject;
            }
            else
            {
                GameObject childGo = FindChildRecursively(childTransform.gameObject, childName);
                if (childGo != null)
                {
                    return childGo;
                }

            }
        }
        return null;
    }

    /// <summary>
    /// Unlike FindChildRecursively, this checks obj itself first. It returns null for a null object
    /// or an empty name.
    /// </summary>
    public static GameObject FindChildWithName(GameObject obj,string name)
    {
        GameObject ret = null;

        if (obj == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (obj.name.Equals(name))
        {
            ret = obj;
        }

        if (ret == null)
        {
            foreach (Transform child in obj.transform)
            {
                ret = FindChildWithName(child.gameObject, name);
                if (ret != null)
                {
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Walks up from the immediate parent, skipping transform itself, and returns the nearest
    /// ancestor that has a T, or null once past the root.
    /// </summary>
    private static Transform GetFirstParentWithComponentInternal<T>(Transform transform) where T : MonoBehaviour
    {
        Transform parentTransform = transform.parent;
        if (parentTransform == null)
        {
            return null;
        }
        T parentComponent = parentTransform.GetComponent<T>();
        if (parentComponent == null)
        {
            return GetFirstParentWithComponentInternal<T>(parentTransform);
        }
        else
        {
            return parentTransform;
        }
    }

    public static GameObject GetFirstParentWithComponent<T>(GameObject gameObject) where T : MonoBehaviour
    {
        Transform parentTransform = GetFirstParentWithComponentInternal<T>(gameObject.transform);
        if (parentTransform != null)
        {
            return parentTransform.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Scans active objects only and returns null, not an empty list, when none are on the layer,
    /// so callers must check for null.
    /// </summary>
    public static List<GameObject> FindGameObjectsWithLayer (int layer)
    {
        GameObject[] goArray = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
        List<GameObject> goList = new List<GameObject>();
        for (int i = 0; i < goArray.Length; i++)
        {
            if (goArray[i].layer == layer)
            {
                goList.Add(goArray[i]);
            }
        }
        if (goList.Count == 0)
        {
            return null;
        }
        return goList;
    }

    public static void DestroyChildObjects(UIGrid grid)
    {
        // Destroying while iterating works because Destroy is deferred to the end of the frame, so
        // the children still exist until then.
        foreach (Transform children in grid.transform) {
            GameObject.Destroy (children.gameObject);
        }
    }
}

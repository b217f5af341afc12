/*
 * Base for components that a VisualObject switches on and off as a group. On Start, Initialize
 * finds a VisualObject and adds this listener to the list in its vfxEventListenerByName dictionary
 * under optionalTag, creating that list on first use; OnDestroy removes the listener from the same
 * list. Subclasses supply TurnOn and TurnOff, and an override of Initialize has to call the base
 * version for the listener to be registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARLETOR
{
    public abstract class VFXEventListener : MonoBehaviour
    {
        public VisualObject visualObject = null;
        public string optionalTag = string.Empty;

        public abstract void TurnOn();
        public abstract void TurnOff();

        public void Start()
        {
            Initialize();
        }

        public void OnDestroy()
        {
            //cleanup on destroy.
            if (visualObject != null)
            {
                List<VFXEventListener> list = null;
                visualObject.vfxEventListenerByName.TryGetValue(optionalTag, out list);
                if (list != null)
                {
                    list.Remove(this);
                }
            }
        }

        VisualObject FindVisualObjectInHierarchy()
        {
            // A visualObject assigned in the inspector is used as is. Otherwise each ancestor is
            // searched with GetComponentInChildren, which covers that ancestor and all its
            // descendants, so a VisualObject on a sibling branch can be found before one higher
            // up.
            VisualObject results = visualObject;
            if (results == null)
            {
                for (Transform parentTransform = transform.parent; parentTransform != null; parentTransform = parentTransform.transform.parent)
                {
                    results = parentTransform.transform.GetComponentInChildren<VisualObject>();
                    if (results != null)
                    {
                        break;
                    }
                }
            }
            return results;
        }

        public virtual void Initialize()
        {
            //search in our hierarchy for a VisualObject.
            visualObject = FindVisualObjectInHierarchy();
            if (visualObject != null)
            {
                List<VFXEventListener> list = null;
                visualObject.vfxEventListenerByName.TryGetValue(optionalTag, out list);
                if (list == null)
                {
                    list = new List<VFXEventListener>();
                    visualObject.vfxEventListenerByName.Add(optionalTag, list);
                }
                list.Add(this);
            }
            else//can't find visual object, can't be a child of anything.
            {
            }
        }
    }
}

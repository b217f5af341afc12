/*
 * Activates and deactivates two lists of GameObjects when this component is enabled or disabled. A
 * reference count shared by every binder keeps an object active while any binder still wants it.
 * Awake registers each target at count zero and hides it first when disableAllOnAwake is set.
 * OnEnable then raises the counts for enableMe and lowers them for disableMe, OnDisable does the
 * reverse, and onStateChange can limit this to only one of the two events.
 */
using UnityEngine;
using System.Collections.Generic;
using GARLETOR;

namespace Lornetro
{
	public partial class ObjectStateBinder : MonoBehaviour
	{
        /// <summary>
        /// Keyed by GameObject across all binders. For example, two enabled binders that share an
        /// object give it a count of 2; disabling one leaves it at 1 and still active.
        /// </summary>
        static Dictionary<GameObject, int> referenceCounter = new Dictionary<GameObject, int>();
			
        public static void ResetStaticVariables()
        {
            referenceCounter = new Dictionary<GameObject, int>();
        }

        void AddRef(GameObject go)
        {
            if (!referenceCounter.ContainsKey(go))
            {
                referenceCounter.Add(go, 0);
            }
        }

        void SetEnable(GameObject go, bool enable)
        {
            if (go != null) 
            { 
                AddRef(go);
                if (enable)
                {
                    referenceCounter[go]++;
                    go.SetActive(true);
                }
                else
                {
                    referenceCounter[go]--;
                    if (referenceCounter[go] <= 0)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }

        void AddReferences(GameObject[] list)
        {
            for (int i = 0; i < list.Length; i++ )
            {
                if (list[i] != null)
                {
                    AddRef(list[i]);
                    if (disableAllOnAwake)
                    {
                        list[i].SetActive(false);
                    }
                }
            }
        }

		public GameObject[] enableMe;

		public GameObject[] disableMe;

        public bool disableAllOnAwake = true;

		void Awake()
		{	
            AddReferences(enableMe);
            AddReferences(disableMe);
		}

		void OnEnable()
		{
			if (onStateChange == States.OnlyOnDisable)
			{
				return;
			}

			for (int i = 0; i < enableMe.Length; i++)
			{
				SetEnable(enableMe[i], true);
			}
			for(int i = 0; i < disableMe.Length; i++)
			{
				SetEnable(disableMe[i], false);
			}
		}

		void OnDisable()
		{
			if (onStateChange == States.OnlyOnEnable)
			{
				return;
			}

			for (int i = 0; i < enableMe.Length; i++)
			{
                SetEnable(enableMe[i], false);
			}
			for(int i = 0; i < disableMe.Length; i++)
			{
                SetEnable(disableMe[i], true);
			}
		}
	}
}

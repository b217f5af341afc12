using System.Collections.Generic;
using UnityEngine;

// Class: StateCollection
//
// Shows one of several states of a widget: each state is a GameObject (those
// listed in states, else the children), named after the state; setting a
// state shows its object and hides the others.
//
public class StateCollection : MonoBehaviour
{
    public static class States
    {
        public const string Up = "up";
        public const string Same = "same";
        public const string Down = "down";
    }

    public List<GameObject> states = new List<GameObject>();
    public string defaultState;

    private string currentState;

    private void Awake()
    {
        if (currentState == null && !string.IsNullOrEmpty(defaultState))
        {
            SetState(defaultState);
        }
    }

    private List<GameObject> GetStateObjects()
    {
        if (states != null && states.Count > 0)
        {
            return states;
        }
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }
        return children;
    }

    public GameObject GetState(string stateName)
    {
        foreach (GameObject state in GetStateObjects())
        {
            if (state != null && state.name == stateName)
            {
                return state;
            }
        }
        return null;
    }

    public void SetState(string stateName, bool forceAssignment = true)
    {
        if (!forceAssignment && stateName == currentState)
        {
            return;
        }
        currentState = stateName;
        foreach (GameObject state in GetStateObjects())
        {
            if (state != null)
            {
                state.SetActive(state.name == stateName);
            }
        }
    }

    public void SetToDefaultState()
    {
        SetState(defaultState);
    }
}

/*
 * Wraps a SimMarkedStatus as the serializable tunable object of an event behaviour, with a get and
 * cast-on-set pair.
 */
using Lornetro;

[System.Serializable]
public class EB_Marked : EventBehaviourScriptableObject
{
    [UnityEngine.SerializeField]
    public SimMarkedStatus simMarkedStatus;

    public override SimTunableObject GetTunableObject()
    {
        return simMarkedStatus;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        simMarkedStatus = (SimMarkedStatus) data;
    }
}

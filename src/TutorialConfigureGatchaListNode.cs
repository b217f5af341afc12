using UnityEngine;
using BTree;

public class TutorialConfigureGatchaListNode : BehaviourTreeNode 
{
	// The name of the RagTag Collection to find the object in 
	public string m_CollectionTag;
	// The name of the RagTag GameObject to find
	public string m_GameObjectTag;

    //The soul def id to highlight in the gatcha list
	public int soulDefId;

    //Wether the list element was fount
    protected bool hasFoundAny;
	
	// The found target game object
	// returns null when game object could not be found
	public BlackboardKey m_TargetGameObject = new BlackboardKey( "TargetGameObject" );

	// Constructor
	public TutorialConfigureGatchaListNode() : base()
	{
	}
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}
		hasFoundAny = false;

		GameObject foundGameObject = FindGameObjectByRagTagNode.FindRagTagObject(m_CollectionTag, m_GameObjectTag);
		
		behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, foundGameObject);
		
		if (foundGameObject == null)
		{
			return STATUS.STATE_COMPLETE;
		}

		//Find list items
		GachaListElement[] listArray = foundGameObject.GetComponentsInChildren<GachaListElement>();

		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		foreach (GachaListElement listElem in listArray)
		{
			if (listElem.gameObject.activeSelf && listElem.SoulModel.ItemDefId == soulDefId)
			{
				hasFoundAny = true;
				//Save reference into blackboard so that other nodes have easy access
	            behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, listElem.gameObject);
					            
				tutorialManager.HighlighObject(listElem.gameObject, true, 0, 0, 0, false, true, false);
				return STATUS.STATE_COMPLETE;
			}
		}

		return STATUS.STATE_FAILED;
	}
}

using UnityEngine;
using BTree;

public class TutorialConfigureScrollableListNode : BehaviourTreeNode 
{
	// The name of the RagTag Collection to find the object in 
	public string m_CollectionTag;
	// The name of the RagTag GameObject to find
	public string m_GameObjectTag;
	// Keeps the node running while the object is not found when set to True
	public bool m_WaitUntilNotFound = true;

	public bool m_FailOnNotFound = false;

    //Wether the list element was fount
    protected bool hasFoundAny;

    public int highlightOffsetX;
    public int highlightOffsetY;
	
	// The found target game object
	// returns null when game object could not be found
	public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");

	public bool isNotScrollableList;

	// Constructor
	public TutorialConfigureScrollableListNode() : base()
	{
	}
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
        if (BlackcombTutorialManager.isVerbose) {
		}
		hasFoundAny = false;

		GameObject foundGameObject = FindGameObjectByRagTagNode.FindRagTagObject(m_CollectionTag, m_GameObjectTag);
		
		if (foundGameObject == null)
		{
			if (m_WaitUntilNotFound)
			{
		        if (BlackcombTutorialManager.isVerbose) {
				}
				return STATUS.STATE_RUNNING;
			}
			return STATUS.STATE_FAILED;
		}

		ScrollableList scrollableList;
		ScrollableListElement[] listArray;

		if(isNotScrollableList)
		{
			listArray = foundGameObject.GetComponentsInChildren<ScrollableListElement>();
		} else
		{
			//Find list
			scrollableList = foundGameObject.GetComponentInChildren<ScrollableList>();
			if(scrollableList == null)
			{
				return STATUS.STATE_FAILED;
			}

			//Manipulate list
			HandleScrollableList(scrollableList);
			
			//Find list items
			listArray = scrollableList.gameObject.GetComponentsInChildren<ScrollableListElement>();
		}
		
		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		foreach (ScrollableListElement listElem in listArray)
		{
			if (!listElem.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			object obj = listElem;

			if (EvaluateObject(obj))
			{
				hasFoundAny = true;

				HandleObject(behaviourTree, tutorialManager, obj);
			}
		}

		return GetStatus();
	}

	virtual protected bool EvaluateObject(object listObject)
	{
		return true;
	}

	virtual protected void HandleObject(BehaviourTree behaviourTree, BlackcombTutorialManager tutorialManager, object listObject)
	{
		//Save reference into blackboard so that other nodes have easy access
		behaviourTree.SetBlackboardEntryByType<object>(this.m_TargetGameObject, (listObject as ScrollableListElement).gameObject);

		tutorialManager.HighlighObject((listObject as MonoBehaviour).gameObject, true, 0, highlightOffsetX, highlightOffsetY);
	}

	virtual protected void HandleScrollableList(ScrollableList scrollableList)
	{
	}

	virtual protected STATUS GetStatus()
	{
		//Can be overridden in children so default behaviour is something else
		return STATUS.STATE_COMPLETE;
	}
}

using System;
using BTree;
using Lornetro;
using UnityEngine;
	

public partial class TutorialSpawnVFXPrefabNode : BehaviourTreeNode
{
	public string TFXPackage = String.Empty;
	public int fxIndex = 0;
	private FXTutorialPackage fxPackage = null;
	private Transform vfx = null;
	private GameObject sfx = null;
	
	//these are mostly helper functions to set up a spawned object within the simulation//might be possible to unify with the version used in ability behaviour tree
	private VisualManager vm = null;
	private int slotId;
	private Transform worldPos = null;

	public SlotsContainer.SlotPositionType slotPosition = SlotsContainer.SlotPositionType.NONE;
	
	//this is TO BE FILLED INT THE BEHAVIOURTREE
	public BlackboardKey m_InstanceGameObject = new BlackboardKey("SpawnedVFXObject");
	private int ConvertSlotPositionTypeToID(SlotsContainer.SlotPositionType spt)
	{
		switch (spt)
		{
			case SlotsContainer.SlotPositionType.ForwardSlot:
				return (int)SlotDefinition.Location.Forward;
			case SlotsContainer.SlotPositionType.LeftSlot:
				return (int)SlotDefinition.Location.Left;
			case SlotsContainer.SlotPositionType.RightSlot:
				return (int)SlotDefinition.Location.Right;
			case SlotsContainer.SlotPositionType.FarRightSlot:
				return (int)SlotDefinition.Location.FarRight;
			case SlotsContainer.SlotPositionType.Slot01:
				return (int)SlotDefinition.Location.Slot01;
			case SlotsContainer.SlotPositionType.Slot02:
				return (int)SlotDefinition.Location.Slot02;
			case SlotsContainer.SlotPositionType.Slot03:
				return (int)SlotDefinition.Location.Slot03;
			case SlotsContainer.SlotPositionType.Slot04:
				return (int)SlotDefinition.Location.Slot04;
			case SlotsContainer.SlotPositionType.Slot05:
				return (int)SlotDefinition.Location.Slot05;
			case SlotsContainer.SlotPositionType.SummonSlot01:
				return (int)SlotDefinition.Location.SummonSlot01;
			case SlotsContainer.SlotPositionType.SummonSlot02:
				return (int)SlotDefinition.Location.SummonSlot02;
			case SlotsContainer.SlotPositionType.CentreSlotZforward:
				return (int)SlotDefinition.Location.MultiSlot01;
			case SlotsContainer.SlotPositionType.CentreSlotZback:
				return (int)SlotDefinition.Location.MultiSlot03;
			default:
				return -1;
		}
	}

	private Transform GetAgentTransformFromSlot(int id)
	{
		Transform pos = null;
		SlotDefinition sd = vm.slotsContainer.GetSlotDefinitionFromID(id);
		VisualPlayerAgent vpa = null;
		if (sd != null)
		{
			vpa = sd.activeAgent as VisualPlayerAgent;

			if (spawnAtAgentJoint != AgentJoint.ROOT && vpa != null && vpa.isVisible)
			{
				pos = vpa.GetJoint(spawnAtAgentJoint).transform;
			}

			if (pos == null)
			{
				return sd.transform;
			}
		}

		return pos;
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialSpawnVFXPrefabNode: package {0}, fxIndex {1}", TFXPackage, fxIndex);
		}

		if (!String.IsNullOrEmpty(TFXPackage))
		{
			string resourcePath = FX_RESOURCE_FOLDER + TFXPackage;
			fxPackage = Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(resourcePath) as FXTutorialPackage;
			vfx =  fxPackage.effects[fxIndex].prefab;
			sfx =  fxPackage.effects[fxIndex].audioSourceObject;
		}

		if (vfx != null)
		{
			//this is where things get a bit complex, we cannot use an ability with a visual on a SimAgent level
			//we need a slotDefinition object with a transform that a VisualPlayerAgent is parented to
			//sometimes that is a jointattach, sometimes that is just where the agent stands
			//i repeat, we can't make this decision with the info we have at hand first (idle)
			slotId = ConvertSlotPositionTypeToID(slotPosition);
			if (vm == null) { vm = GameplayServiceLocatorHelper.Get<VisualManager>(); }
			if (slotId > -1)
			{
				if (spawnAtAgentJoint != AgentJoint.ROOT)
				{
					worldPos = GetAgentTransformFromSlot(slotId);
				}
				else// the VFXManager can handle offsets with transform and vector3, but we need a slot from the spot where the target agent is standing
				{
					SlotDefinition sd = vm.slotsContainer.GetSlotDefinitionFromID(slotId);
					worldPos = sd.transform;
				}

			}
			else //we build in support for non defined positions, we create a slot in the center in the battleground that gets used then, this is a very edge case though!
			{
				SlotDefinition sd = vm.slotsContainer.GetSlotDefinitionFromID((int)SlotDefinition.Location.LeftCorner);
				worldPos = sd.transform;
			}

			Transform spawnedVFX = null;
			if (vfx.GetComponent<LootDropItem>())
			{
				spawnedVFX = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnLootDroop(vfx, worldPos);
			}
			else
			{
				if (spawnAtAgentJoint != AgentJoint.ROOT)
				{
					spawnedVFX = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(vfx, worldPos.GetComponent<VisualPlayerAgent>(), spawnAtAgentJoint);
				}
				else
				{
					spawnedVFX = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(vfx, worldPos, true);
				}
			}
			behaviourTree.SetBlackboardEntryByType<object>(m_InstanceGameObject, spawnedVFX == null ? null : spawnedVFX.gameObject);
			
			if(sfx != null)
			{
				Singleton<AudioManager>.Instance.PlaySound(sfx, spawnedVFX);
			}
			
			return STATUS.STATE_COMPLETE;
		}
		else
		{
			return STATUS.STATE_FAILED;
		}
	}
}

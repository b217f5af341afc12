using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;
using online.common.services.photon.messages.messageviews;
using online.common.types;
using online.common.services.photon;
using Lornetro;
using online.common.services.itemtx;
using online.common.services.photon.messages.dtos;
using common.x.systemex;
using online.common.services.gachatx.dtos;

public class AutomatedTestManager : MonoBehaviour
{

}

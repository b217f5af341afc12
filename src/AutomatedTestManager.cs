/*
 * Declares an empty Unity component with no fields or behaviour of its own.
 */
using UnityEngine;
using BTree;
using TalviNia.Analytics;
using TalviNia;
using TalviNia.Tags;
using online.common.services.photon;
using Lornetro;
using online.common.services.itemtx;
using common.x.systemex;

public class AutomatedTestManager : MonoBehaviour
{

}

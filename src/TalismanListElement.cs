/*
 * Reads the list's data as a TalismanListElementModel. For a normal entry with a talisman, it
 * shows that talisman in a TalismanView created once from the prefab and reused on later Configure
 * calls. Any other entry hides the view and returns early, leaving the selected effect alone and
 * raising no OnTalismanConfigured. Reset clears the model before the base reset.
 */
using System;
using TalviNia.Tags;
using UnityEngine;

// Class: TalismanListElement
//
// A talisman in the inventory's talisman list: shows the talisman (its
// TalismanView) and whether it is selected, and tells the list when clicked.
//
public class TalismanListElement : ExpandableListElement
{
    [SerializeField]
    protected GameObject talismanViewPrefab;
    [RagTag("ViewContainer")]
    protected Transform container;

    private TalismanView talismanView;

    public event Action<PlayerTalismanViewModel> OnTalismanConfigured;

    public TalismanListElementModel TalismanModel { get; private set; }

    public override void Configure()
    {
        base.Configure();
        TalismanModel = data as TalismanListElementModel;
        if (talismanView != null)
        {
            // Hides an existing view before the early return, so a reused element that held a
            // talisman shows nothing for an entry that fails the checks below.
            talismanView.gameObject.SetActive(TalismanModel != null && TalismanModel.IsNormal && TalismanModel.pTalismanModel != null);
        }
        if (TalismanModel == null || !TalismanModel.IsNormal || TalismanModel.pTalismanModel == null)
        {
            return;
        }

        if (talismanView == null && talismanViewPrefab != null)
        {
            // Parents the view under the ViewContainer transform, or under this element when none
            // is tagged.
            GameObject viewGO = NGUITools.AddChild(container != null ? container.gameObject : gameObject, talismanViewPrefab);
            viewGO.transform.localPosition = Vector3.zero;
            talismanView = viewGO.GetComponent<TalismanView>();
        }
        if (talismanView != null)
        {
            talismanView.Configure(TalismanModel.pTalismanModel);
        }
        if (selectedEffect != null)
        {
            selectedEffect.SetActive(TalismanModel.selected);
        }

        // Raised only after the view and the selection effect are set, once for each Configure
        // that gets this far.
        if (OnTalismanConfigured != null)
        {
            OnTalismanConfigured(TalismanModel.pTalismanModel);
        }
    }

    public override void Reset()
    {
        TalismanModel = null;
        base.Reset();
    }

    public class TalismanListElementModel : ExpandableListElementModel
    {
        public PlayerTalismanViewModel pTalismanModel;

        public TalismanListElementModel(PlayerTalismanViewModel model, bool isSelectable, bool isSelected)
        {
            this.pTalismanModel = model;
            this.selectable = isSelectable;
            this.selected = isSelected;
        }

        public TalismanListElementModel(Type type) : base(type)
        {
        }
    }
}

/*
 * Shows one fragment-claim entry. At Awake it adds a view prefab as a child; on Configure it fills
 * that view with the model's character view model or, when that is null, with its item view model.
 * Drag deltas are passed on to scl along with this element.
 */
using UnityEngine;

public class FragmentClaimListElement : SelectableItemsScrollableList.SelectableListElement
{
    [SerializeField]
    protected GameObject viewPrefab;
    protected GameObject modelView;

    public FragmentClaimListElementModel ClaimModel { get; private set; }

    void Awake()
    {
        // Awake must run before Configure, because Configure uses this child view.
        this.modelView = NGUITools.AddChild(this.gameObject, this.viewPrefab);
        this.modelView.transform.localPosition = Vector3.zero;
        this.modelView.transform.localScale = Vector3.one;
    }

    public override void Configure()
    {
        base.Configure();

        ClaimModel = this.data as FragmentClaimListElementModel;
        // The prefab must carry whichever of CharacterView or ItemView the model fills.
        if (ClaimModel.CharacterViewModel != null)
        {
            this.modelView.GetComponent<CharacterView>().Configure(ClaimModel.CharacterViewModel);
        }
        else
        {
            this.modelView.GetComponent<ItemView>().Configure(ClaimModel.ItemViewModel);
        }
    }

    public void OnDrag(Vector2 delta)
    {
        this.scl.OnDrag(this, delta);
    }

    public class FragmentClaimListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public FragmentClaimListElementModel(CharacterViewModel characterViewModel, ItemViewModel itemViewModel)
        {
            this.CharacterViewModel = characterViewModel;
            this.ItemViewModel = itemViewModel;
        }
        public CharacterViewModel CharacterViewModel { get; private set; }
        public ItemViewModel ItemViewModel { get; private set; }
    }
}

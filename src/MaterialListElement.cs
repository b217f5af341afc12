/*
 * Shows one material in a selectable list where some units may be used up. Configure reads
 * MaterialListElementModel, builds the ItemView once, and sets the selected, in-use, new and
 * disabled markers plus the count left after the update. Reset destroys the view so that the next
 * Configure rebuilds it for new data. OnClick notifies scl and clears the item's new flag.
 */
using UnityEngine;
using TalviNia.Tags;

public class MaterialListElement : SelectableItemsScrollableList.SelectableListElement
{
    [RagTag("Selected_Effect")]
    GameObject effectGO;
    [RagTag("Active_Effect")]
    GameObject activeEffect;
    [RagTag("Quantity_Label")]
    UILabel ammountLabel;

    [RagTag("ViewContainer")]
    Transform container;

    [RagTag("DisabledSprite")]
    private GameObject disabledSprite;

    [SerializeField]
    GameObject itemViewPrefab;
    ItemView itemView;

    [RagTag("IsNew_Label")]
    private GameObject isNewLabel;

    public MaterialListElementModel MaterialModel { get; private set; }

    public override void Configure()
    {
		base.Configure();
        this.MaterialModel = this.data as MaterialListElementModel;

		// ConfigureView runs before the markers are set so the view exists. It builds the view
		// only on the first Configure after creation or after Reset.
		this.ConfigureView();
        
        if (this.MaterialModel.selected)
        {
            effectGO.SetActive(true);
        }
        else
        {
            effectGO.SetActive(false);
        }

        // This is the same test as isInRecipe. Amount 5 with afterUpdateAmount 3 turns the effect
        // on, and equal values turn it off.
        if (MaterialModel.amount > MaterialModel.afterUpdateAmount)
        {
            this.activeEffect.SetActive(true);
        }
        else
        {
            this.activeEffect.SetActive(false);
        }

        if (Singleton<NotificationService>.Instance.IsNewItem(this.MaterialModel.materialModel.ItemInstanceId))
            this.isNewLabel.SetActive(true);
        else
            this.isNewLabel.SetActive(false);
        
        if(!this.MaterialModel.selectable)
        {
            this.disabledSprite.SetActive(true);
        }
        else
        {
            this.disabledSprite.SetActive(false);
        }

        this.ammountLabel.text = this.MaterialModel.afterUpdateAmount.ToString();
    }

	private void ConfigureView()
	{
        // An existing view is kept as it is, so new model data only reaches the view after Reset
        // has destroyed it.
        if(this.itemView != null)
        {
            return;
        }

		GameObject viewGO = GameObject.Instantiate(this.itemViewPrefab);
		viewGO.transform.parent = this.container;
		viewGO.transform.localScale = Vector3.one;
		viewGO.transform.localPosition = Vector3.zero;
		this.itemView = viewGO.GetComponent<ItemView> ();

        var materialModel = this.MaterialModel.materialModel;
        itemView.displayLevel = false;
        itemView.displayName = false;
        itemView.displayDescription = false;
        this.itemView.Configure(materialModel, null, null);
	}

    public override void Reset()
    {
        if (this.itemView != null)
        {
            // Destroying the view and clearing the reference lets ConfigureView build a fresh view
            // for the next model.
            GameObject.Destroy(this.itemView.gameObject);
            this.itemView = null;
        }

        base.Reset();
    }

    public override void OnClick()
    {
        this.scl.OnItemClick(this);

        if (this.MaterialModel.materialModel != null)
        {
            // The new flag is cleared in the notification service and the label is hidden at once,
            // without waiting for the next Configure.
            Singleton<NotificationService>.Instance.MarkItemAsNotNew(this.MaterialModel.materialModel.ItemInstanceId);
            if (isNewLabel != null)
                isNewLabel.SetActive(false);
        }
    }
    
    public class MaterialListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public PlayerMaterialViewModel materialModel;
        public long amount;
        public long afterUpdateAmount;
        
        public MaterialListElementModel(PlayerMaterialViewModel model, int count, bool isSelected = false)
        {
            this.materialModel = model;
            this.amount = count;
            // afterUpdateAmount starts at count, so the material begins outside any recipe.
            // selectable is not set here.
            this.afterUpdateAmount = count;
            this.selected = isSelected;
        }
        
        public bool isInRecipe
        {
            get { return amount > afterUpdateAmount; }
        }
    }
}

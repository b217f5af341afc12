/*
 * Shows one inventory item in a selectable list, including how much of it is marked for sale.
 * Awake instantiates an ItemView under content and hooks up a PressAndHoldButton if one is
 * present. Configure reads ItemListElementModel to set the selection, sell marker, stack count or
 * level, border and locked look. The model tracks amount against afterSellAmount, so lowering
 * afterSellAmount marks units for sale, and the element shows the count that remains.
 */
using UnityEngine;
using System;
using TalviNia.Tags;

public class ItemListElement : SelectableItemsScrollableList.SelectableListElement
{
    public ItemListElementModel ItemListModel { get; private set; }

    [RagTag("Active_Effect")]
    private UISprite activeSprite;

    [RagTag("Quantity_Container")]
    private GameObject amountContainer;
    [RagTag("Quantity_Label")]
    private UILabel amountLabel;

    [RagTag("Locked_Sprite")]
    private GameObject lockedSprite;

    [SerializeField]
    private GameObject itemViewPrefab;
    [SerializeField]
    private Transform content;
    [SerializeField]
    private StateCollection elementBorderCollection;
    private ItemView itemView;
    private PressAndHoldButton pressAndHoldButton;

    private void Awake()
    {
        var viewGO = GameObject.Instantiate(this.itemViewPrefab);
        this.itemView = viewGO.GetComponent<ItemView>();
        viewGO.transform.parent = this.content;
        viewGO.transform.localPosition = Vector3.zero;
        viewGO.transform.localScale = Vector3.one;

        this.pressAndHoldButton = this.GetComponent<PressAndHoldButton>();
        if(this.pressAndHoldButton != null)
        {
            // A hold reports a press to scl and ignores the offsets. A plain click goes through
            // NotifyItemClick, which is why OnClick skips its own notification when this button
            // exists.
            this.pressAndHoldButton.OnHoldAction = (offsetX,offsetY) => 
            { 
                this.scl.OnItemPressed(this, true); 
            };
            this.pressAndHoldButton.OnClickAction = this.NotifyItemClick;
            
        }
    }

    public override void Configure()
    {
        base.Configure();
        this.ItemListModel = this.data as ItemListElementModel;

        if (ItemListModel.selected)
        {
            this.selectedEffect.SetActive(true);
        }
        else
        {
            this.selectedEffect.SetActive(false);
        }

        // The active sprite marks items with units set for sale. For example, amount 10 and
        // afterSellAmount 7 give AmountToBeSold 3, which turns the sprite on.
        if (this.ItemListModel.AmountToBeSold > 0)
        {
            this.activeSprite.enabled = true;
        }
        else
        {
            this.activeSprite.enabled = false;
        }

        // Stackable items show the count left after selling instead of a level. Other items show a
        // level and hide the count.
        if (this.ItemListModel.itemModel.IsStackable)
        {
            this.amountContainer.SetActive(true);
            this.amountLabel.text = this.ItemListModel.afterSellAmount.ToString();
            this.itemView.displayLevel = false;
        }
        else
        {
            this.itemView.displayLevel = true;
            this.amountContainer.SetActive(false);
        }

        this.itemView.displayName = false;
        this.itemView.displayDescription = false;
        this.itemView.Configure(this.ItemListModel.itemModel as PlayerItemViewModel);

        this.ConfigureBorder();
        this.SetLockedUI();
    }

    private void SetLockedUI()
    {
        // Locked items are drawn at quarter alpha with the lock sprite shown. Unlocked ones are
        // set back to full alpha, which matters when an element is reused.
        if (this.ItemListModel.itemModel.IsLocked)
        {
            this.itemView.SetTextureAlpha(0.25f);
            this.lockedSprite.SetActive(true);
        }
        else
        {
            this.itemView.SetTextureAlpha(1);
            this.lockedSprite.SetActive(false);
        }
    }

    private void ConfigureBorder()
    {
        if(this.elementBorderCollection == null)
        {
             return;
        }

        // Non-character items always use the FourStar state. Characters use MaxedMLB only when
        // StarLevel is at least 5 and IsMaxLevel holds, so a 5-star character below max level
        // still gets FourStar.
        bool isCharacterType = this.ItemListModel.itemModel.Type == Lornetro.SimDataTypes.Characters;

        if (isCharacterType == false)
        {
            this.elementBorderCollection.SetState("FourStar", false);
        }
        else
        {
            // A character view model is built from the item's DTO so that StarLevel and IsMaxLevel
            // can be read.
            var item  = new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(this.ItemListModel.itemModel.ItemDTO));
            this.elementBorderCollection.SetState(item.StarLevel >= 5 && item.IsMaxLevel ? "MaxedMLB" : "FourStar", false);
        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override void OnClick()
    {
        // Unity's bool conversion treats a missing or destroyed component as false.
        if(!this.pressAndHoldButton)
        {
            this.NotifyItemClick();
        }
    }

    private void NotifyItemClick()
    {
        this.scl.OnItemClick(this);
    }

    public class ItemListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public IPlayerItemViewModel itemModel;
        public long amount;
        public long afterSellAmount;

        public ItemListElementModel(IPlayerItemViewModel model, long count, bool isSelected, bool isSelectable)
        {
            this.itemModel = model;
            this.amount = count;
            // afterSellAmount starts equal to amount, so a new model has AmountToBeSold 0 and
            // IsBeingSold false.
            this.afterSellAmount = count;
            this.selected = isSelected;
            // A locked item is never selectable, whatever isSelectable says.
            this.selectable = isSelectable && !model.IsLocked;
        }

        public bool IsBeingSold
        {
            get
            {
                return amount > afterSellAmount;
            }
        }

        public long AmountToBeSold
        {
            get
            {
                return amount - afterSellAmount;
            }
        }

        public bool IsLocked
        {
            get
            {
                return itemModel.IsLocked;
            }
        }
    }
}

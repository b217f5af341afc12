/*
 * Configures a trooper list element from its data. When the data is a TrooperListElementModel, the
 * element hands it to a child TrooperViewElement, shows the friend's username, and turns the
 * disabled sprite on when the trooper can't be chosen. The model gets its selectable flag from the
 * character view model's availability.
 */
using online.common.services;
using TalviNia.Tags;
using UnityEngine;

// Class: TrooperListElement
//
// A friend's trooper in the trooper list: shows the friend's representative
// character and tells the list when it is clicked.
//
public class TrooperListElement : SelectableItemsScrollableList.SelectableListElement
{
    [RagTag("Name_Label")]
    private UILabel nameLabel;
    [RagTag("DisabledSprite")]
    private GameObject disabledSprite;

    public TrooperListElementModel TrooperModel { get; private set; }

    public override void Configure()
    {
        base.Configure();
        // For any other kind of data the model is null, and only the base configuration runs.
        TrooperModel = data as TrooperListElementModel;
        if (TrooperModel == null)
        {
            return;
        }

        TrooperViewElement view = GetComponentInChildren<TrooperViewElement>(true);
        if (view != null)
        {
            view.Configure(TrooperModel);
        }
        if (nameLabel != null && TrooperModel.UserInfo != null)
        {
            nameLabel.text = TrooperModel.UserInfo.username;
        }
        if (disabledSprite != null)
        {
            disabledSprite.SetActive(!TrooperModel.selectable);
        }
    }

    public class TrooperListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public PlayerCharacterViewModel pCharModel;

        public UserInfo UserInfo { get; private set; }

        public TrooperListElementModel(PlayerCharacterViewModel model, UserInfo userInfo, bool isSelected)
        {
            this.pCharModel = model;
            this.UserInfo = userInfo;
            this.selected = isSelected;
            // An unavailable character makes the model unselectable, and that turns the element's
            // disabled sprite on.
            this.selectable = !model.IsNotAvailable;
        }
    }
}

/*
 * Adapts ViewElement to a trooper list entry. Configure positions the CharacterView on the model
 * view created in the base Awake and fills it from the entry's character model. A long press opens
 * a CharacterInfoPopup for the entry's user info.
 */
using UnityEngine;
using Lornetro;

public class TrooperViewElement : ViewElement {
    protected CharacterView characterView;

    private TrooperListElement.TrooperListElementModel trooperModel;

    public void Configure(TrooperListElement.TrooperListElementModel model) {
        trooperModel = model;
        // modelView exists only after the base Awake has run, so Configure has to be called after
        // that.
        characterView = modelView.GetComponent<CharacterView>();
        characterView.transform.localPosition = new Vector3(5, 35, 0);
        characterView.Configure(model.pCharModel);
    }

    public override void OnPressAction() {
        ScreenManager.Instance.PushScreen<CharacterInfoPopup>().Configure(trooperModel.UserInfo);
    }
}

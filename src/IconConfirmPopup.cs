using System;
using UnityEngine;
using TalviNia;
using Lornetro;

public class IconConfirmPopup : BlackcombScreen
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descLabel;
    [SerializeField]
    private UILabel buttonLabel;
    [SerializeField]
    private UITexture itemTexture;
    [SerializeField]
    private UIButton button;
    private Action onButtonClick;

    /// <summary>
    /// Fill the popup with the localized texts and the image at the provided path
    /// </summary>
    /// <param name="titleLoc">the loc key of the title</param>
    /// <param name="descLoc">the loc key of the description</param>
    /// <param name="buttonLoc">the loc key of the button</param>
    /// <param name="imgPath">the path of the image to show</param>
    /// <param name="onButtonClick">called when the button is pressed</param>
    /// <returns>the instance of IconConfirmPopup</returns>
    public IconConfirmPopup Fill(string titleLoc, string descLoc, string buttonLoc, string imgPath, Action onButtonClick = null)
    {
        this.onButtonClick = onButtonClick;
        this.titleLabel.text = LocManager.Instance.GetLocString(titleLoc);
        this.descLabel.text = LocManager.Instance.GetLocString(descLoc);
        this.buttonLabel.text = LocManager.Instance.GetLocString(buttonLoc);

        try
        {
            Texture tex = Singleton<Lornetro.BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(imgPath) as Texture;
            this.itemTexture.mainTexture = tex;
            this.itemTexture.MarkAsChanged();
        }
        catch (Exception e)
        {
            GARLETORDebug.LogError(e.Message);
        }

        button.onClick.Add(new EventDelegate(OnClose));

        return this;
    }

    /// <summary>
    /// Called when the button is pressed
    /// </summary>
    public void OnClose()
    {
        if (onButtonClick != null)
            onButtonClick();

        button.onClick.Clear();
        ScreenManager.Instance.PopScreen<IconConfirmPopup>();
    }
}

/*
 * Asks the player to confirm a conversion between a gem and shards. It shows a "from" item and a
 * "to" item with their amounts, plus one action button that matches the direction. Fill resets the
 * state, stores both callbacks, builds the two item views on its first call, reuses them after
 * that, and returns the popup for chaining. Claim, Convert, Escape and Close all end in
 * OnButtonClick or OnCloseClick. These share buttonHandled, so only the first of them acts after
 * each Fill.
 */
using System;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class FragmentActionConfirmationPopup : RagTagScreen
{
    [RagTag("TitleLabel")]
    private UILabel titleLabel;

    [RagTag("DescLabel")]
    private UILabel descriptionLabel;

    [RagTag("FromItem")]
    private GameObject fromItemGroup;

    [RagTag("FromItemContent")]
    private GameObject fromItemContent;

    [RagTag("FromItemValue_Label")]
    private UILabel fromItemValueLabel;

    [RagTag("Arrow_Sprite")]
    private UISprite arrowSprite;

    [RagTag("ToItem")]
    private GameObject toItemGroup;

    [RagTag("ToItemContent")]
    private GameObject toItemContent;

    [RagTag("ToItemValue_Label")]
    private UILabel toItemValueLabel;
    
    [RagTag("ButtonsGroup")]
    private UIGrid buttonsGroupGrid;

    [RagTag("Claim_Btn")]
    private UIButton claimButton;

    [RagTag("ClaimButtonValue_Label")]
    private UILabel claimButtonValueLabel;
    [RagTag("ClaimButtonValueGroup")]
    private GameObject claimButtonValueGroup;

    [RagTag("ClaimButtonLayout")]
    private UITable claimButtonLayout;

    [RagTag("Convert_Btn")]
    private UIButton convertButton;

    [RagTag("ConvertButtonValue_Label")]
    private UILabel convertButtonValueLabel;
    [RagTag("ConvertButtonValueGroup")]
    private GameObject convertButtonValueGroup;

    [RagTag("ConvertButtonLayout")]
    private UITable convertButtonLayout;

    [SerializeField]
    private GameObject fragmentViewPrefab;

    private ItemView fromItemView;
    private ItemView toItemView;

    private Action confirmCallback;
    private Action closeCallback;

    /// <summary>
    /// Set by the first confirm or close. It turns every later click into a no-op until Fill resets
    /// it.
    /// </summary>
    private bool buttonHandled = false;

    private void Update()
    {
        // Escape counts as Close only while this popup is on top and not animating.
        if (IsOnTop && !IsTransitioning && Input.GetKeyDown(KeyCode.Escape))
            OnCloseClick();
    }

    public FragmentActionConfirmationPopup Fill(string fragmentAction, string titleText, string descriptionText, ItemViewModel fromItemViewModel, long fromValue, ItemViewModel toItemViewModel, long toValue, Action confirmCallback = null, Action closeCallBack = null)
    {
        // Reset so a popup that is filled again accepts clicks again.
        buttonHandled = false;

        titleLabel.text = titleText;
        descriptionLabel.text = descriptionText;

        this.confirmCallback = confirmCallback;
        this.closeCallback = closeCallBack;

        // The view is made from the prefab only on the first Fill and reused afterwards. Its
        // description, level, stars and quantity are turned off once, at creation.
        if (fromItemView == null)
        {
            GameObject view = NGUITools.AddChild(fromItemContent, fragmentViewPrefab);
            fromItemView = view.GetComponent<ItemView>();

            fromItemView.displayDescription = false;
            fromItemView.displayLevel = false;
            fromItemView.displayStars = false;
            fromItemView.displayQuantity = false;
        }

        // A null model leaves the view showing its earlier item, but the value label below is
        // still updated.
        if (fromItemViewModel != null)
            fromItemView.Configure(fromItemViewModel);

        fromItemValueLabel.text = StringFormatter.Format(fromValue);

        if (toItemView == null)
        {
            GameObject view = NGUITools.AddChild(toItemContent, fragmentViewPrefab);
            toItemView = view.GetComponent<ItemView>();

            toItemView.displayDescription = false;
            toItemView.displayLevel = false;
            toItemView.displayStars = false;
            toItemView.displayQuantity = false;
        }

        if (toItemViewModel != null)
            toItemView.Configure(toItemViewModel);

        toItemValueLabel.text = StringFormatter.Format(toValue);

        // Only these two strings change the buttons. Any other value keeps the button state from
        // the last Fill. "GemToShards" shows Claim labelled with fromValue and hides Convert.
        // "ShardsToGem" does the opposite.
        switch (fragmentAction)
        {
            case "GemToShards":
                claimButtonValueLabel.text = StringFormatter.Format(fromValue);
                claimButton.gameObject.SetActive(true);

                // The amount group shows only when fromValue is above 0. For example, 0 hides it
                // and 5 shows it. The table is then repositioned so the button re-lays out around
                // it.
                claimButtonValueGroup.SetActive(fromValue > 0);
                    claimButtonLayout.Reposition();

                convertButtonValueLabel.text = string.Empty;
                convertButton.gameObject.SetActive(false);
                break;

            case "ShardsToGem":
                claimButtonValueLabel.text = string.Empty;
                claimButton.gameObject.SetActive(false);

                convertButtonValueLabel.text = StringFormatter.Format(fromValue);
                convertButton.gameObject.SetActive(true);

                convertButtonValueGroup.SetActive(fromValue > 0);
                convertButtonLayout.Reposition();
                break;
        }



        // The grid is laid out again after the buttons are toggled, so the one visible button
        // takes the layout.
        buttonsGroupGrid.Reposition();

        return this;
    }

    [RagTagButton("Claim_Btn")]
    public virtual void OnClaimButtonClick()
    {
        OnButtonClick();
    }

    [RagTagButton("Convert_Btn")]
    public virtual void OnConvertButtonClick()
    {
        OnButtonClick();
    }

    /// <summary>
    /// OnCloseClick runs first. It calls closeCallback, sets buttonHandled and pops the screen, and
    /// only then is confirmCallback invoked. A confirm therefore fires both callbacks, close first.
    /// </summary>
    public virtual void OnButtonClick()
    {
        if (buttonHandled)
            return;

        if (!gameObject.activeSelf)
            return;

        OnCloseClick();

        if (confirmCallback != null)
            confirmCallback();

        confirmCallback = null;

        buttonHandled = true;
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        // Once a confirm or close has been handled, this and every later click return at once.
        if (buttonHandled)
            return;

        if (!gameObject.activeSelf)
            return;

        if (closeCallback != null)
            closeCallback();

        closeCallback = null;

        buttonHandled = true;

        // Pops whatever screen is on top, not a screen of a specific type.
        ScreenManager.Instance.PopScreen();        
    }
}

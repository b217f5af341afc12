/*
 * A warning popup with a title, a description, one action button and an item preview placed under
 * CharacterListElement. Fill takes an item definition id and localization keys, and always builds
 * the generic item view. FillTemp takes ready texts and an item instance, and picks the view
 * prefab by the item's data type. The button, and Escape when configured to, go through
 * OnButtonClick, which closes the popup before running the callback. OnCloseClick runs the close
 * callback, destroys the preview and pops the top screen.
 */
using System;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class WarningPopup : RagTagScreen
{
    [RagTag("DescLabel")]
    private UILabel descriptionLabel;
    [RagTag("ButtonLabel")]
    private UILabel buttonLabel;
    [RagTag("TitleLabel")]
    private UILabel titleLabel;
    [RagTag("CharacterListElement")]
    private GameObject view;

    [RagTag("Warning_Icon")]
    private GameObject warningIcon;

    [SerializeField]
    private GameObject characterViewPrefab;
    [SerializeField]
    private GameObject talismanViewPrefab;
    [SerializeField]
    private GameObject runeViewPrefab;
    [SerializeField]
    private GameObject echoViewPrefab;
    [SerializeField]
    private GameObject itemViewPrefab;

    private Action buttonCallback;
    private Action closeCallback;

    /// <summary>
    /// Decides whether Escape acts as the action button or as Close.
    /// </summary>
    private bool backButtonTriggersButton;

    private void Update()
    {
        // Escape is handled only while this popup is on top and not animating.
        if (IsOnTop && !IsTransitioning && Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonTriggersButton)
                OnButtonClick();
            else
                OnCloseClick();
        }
    }

    /// <summary>
    /// The three texts are localization keys resolved through LocManager, unlike in FillTemp, which
    /// uses the strings as given.
    /// </summary>
    public WarningPopup Fill(long itemDefId, string titleLoc, string descLoc, string buttonLoc, Action buttonCallback, bool backButtonTriggersButton = false, bool showWarningIcon = true)
    {
        titleLabel.text = LocManager.Instance.GetLocString(titleLoc);
        descriptionLabel.text = LocManager.Instance.GetLocString(descLoc);
        buttonLabel.text = LocManager.Instance.GetLocString(buttonLoc);
        warningIcon.SetActive(showWarningIcon);

        this.buttonCallback = buttonCallback;
        this.backButtonTriggersButton = backButtonTriggersButton;

        SimItemDefinition itemDefinition = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)itemDefId);
        ItemViewModel itemViewModel = new ItemViewModel(itemDefinition);
        // Each Fill adds a new preview child, offset 8 units to the right. OnCloseClick destroys
        // only child 0, so one Fill per showing keeps the container at a single preview.
        GameObject view = NGUITools.AddChild(this.view, itemViewPrefab);
        view.transform.localPosition = new Vector3(8, 0, 0);
        view.GetComponent<ItemView>().Configure(itemViewModel);

        return this;
    }

    public WarningPopup FillTemp(online.common.services.itemtx.ItemInstanceDTO itemInstance, string titleText, string descriptionText, bool backButtonTriggersButton = false, string buttonText = "Ok", Action callback = null, Action closeCallBack = null, bool showIcon = true)
    {
        titleLabel.text = titleText;
        descriptionLabel.text = descriptionText;
        buttonLabel.text = buttonText;
        warningIcon.SetActive(showIcon);

        buttonCallback = callback;
        closeCallback = closeCallBack;
        this.backButtonTriggersButton = backButtonTriggersButton;

        // The instance's definition id is cast to int for the lookup. Its level is used only by
        // the character and talisman views.
        SimItemDefinition itemDefinition = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)itemInstance.itemDef_id);

        // Characters and talismans get views built from the definition plus the instance level.
        // Runes and echoes show only sprite and stars, with description, level, name and quantity
        // off. Every other type falls back to the generic ItemView built from the definition
        // alone.
        switch (itemDefinition.dataType)
        {
            case SimDataTypes.Characters:
                SimCharacterDefinition listChardef = itemDefinition as SimCharacterDefinition;
                CharacterViewModel characterViewModel = new CharacterViewModel(listChardef, itemInstance.level);
                GameObject characterView = NGUITools.AddChild(view, characterViewPrefab);
                characterView.transform.localPosition = new Vector3(8, 0, 0);
                characterView.GetComponent<CharacterView>().Configure(characterViewModel);
                break;

            case SimDataTypes.Talisman:
                SimTalismanDefinition talismanDefinition = itemDefinition as SimTalismanDefinition;
                TalismanViewModel talismanViewModel = new TalismanViewModel(talismanDefinition, itemInstance.level);
                GameObject talismanView = NGUITools.AddChild(view, talismanViewPrefab);
                talismanView.transform.localPosition = new Vector3(8, 0, 0);
                talismanView.GetComponent<TalismanView>().Configure(talismanViewModel);
                break;

            case SimDataTypes.Runes:
                SimRuneDefinition runeDefinition = itemDefinition as SimRuneDefinition;
                RuneViewModel runeViewModel = new RuneViewModel(runeDefinition);
                GameObject runeView = NGUITools.AddChild(view, runeViewPrefab);
                runeView.transform.localPosition = new Vector3(8, 0, 0);
                RuneView rView = runeView.GetComponent<RuneView>();

                // The display flags are set before Configure.
                rView.displayDescription = false;
                rView.displayLevel = false;
                rView.displayName = false;
                rView.displayQuantity = false;

                rView.displaySprite = true;
                rView.displayStars = true;

                rView.Configure(runeViewModel);
                break;

            case SimDataTypes.Echoes:
                SimEchoDefinition echoDefinition = itemDefinition as SimEchoDefinition;
                EchoViewModel echoViewModel = new EchoViewModel(echoDefinition);
                GameObject echoView = NGUITools.AddChild(view, echoViewPrefab);
                echoView.transform.localPosition = new Vector3(8, 0, 0);

                EchoView eView = echoView.GetComponent<EchoView>();

                // The flags are set before Configure, matching the rune case.
                eView.displayDescription = false;
                eView.displayLevel = false;
                eView.displayName = false;
                eView.displayQuantity = false;

                eView.displaySprite = true;
                eView.displayStars = true;

                eView.Configure(echoViewModel);
                break;

            default:
                ItemViewModel itemViewModel = new ItemViewModel(itemDefinition);
                GameObject itemView = NGUITools.AddChild(view, itemViewPrefab);
                itemView.transform.localPosition = new Vector3(8, 0, 0);
                itemView.GetComponent<ItemView>().Configure(itemViewModel);
                break;
        }

        return this;
    }

    /// <summary>
    /// Called when the confirm button is pressed.
    /// </summary>
    [RagTagButton("Button")]
    public virtual void OnButtonClick()
    {
        // An inactive popup ignores the press.
        if (!gameObject.activeSelf)
            return;

        // The close path runs first: the close callback fires, the preview is destroyed and the
        // screen is popped. Only then does the button callback run.
        OnCloseClick();

        if (buttonCallback != null)
            buttonCallback();

        // Cleared so the button callback runs at most once per fill.
        buttonCallback = null;
    }

    /// <summary>
    /// Called when the cancel button is pressed.
    /// </summary>
    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        // The close callback is cleared after use, so it fires at most once until FillTemp sets a
        // new one.
        if (closeCallback != null)
            closeCallback();

        closeCallback = null;

        // GetChild(0) needs at least one child under the preview container, so closing relies on a
        // Fill or FillTemp having added one.
        Destroy(view.transform.GetChild(0).gameObject);
        // Pops the top screen, whatever its type, rather than asking for a WarningPopup
        // specifically.
        ScreenManager.Instance.PopScreen();
    }
}

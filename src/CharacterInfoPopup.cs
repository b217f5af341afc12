/*
 * Fills a hero info popup from one of three sources: a generic character model, the local player's
 * model, or a remote user's info. Each Configure path shows either the sacrifice view or the
 * normal character view, never both. It then fills the stats and skill panels and the heading
 * label. The remote path rebuilds talisman definitions at their stored levels and reads the
 * ability unlock flags from the user's JSON metadata. Escape or the close button pops the screen.
 */
using UnityEngine;
using TalviNia.Tags;
using JsonFx.Json;
using Lornetro;
using blackcomb.common.services.inspect;
using blackcomb.common.services;
using blackcomb.common.services.quest;
using blackcomb.common;
using online.common.services;
using TalviNia;

public class CharacterInfoPopup : BlackcombScreen
{
    [RagTag("CharacterView")]
    private CharacterView characterView;
    [RagTag("SacrificeCharacterView")]
    private SacrificeCharacterView sCharView;
    [RagTag("CharacterStats")]
    private CharacterStatsPanel cStats;
    [RagTag("SkillStats")]
    private InventorySkillStatsPanel sStats;
    [RagTag("Info_Label")]
    private UILabel infoLabel;

    public void Configure(CharacterViewModel model, bool useSacrificeView = false)
    {
        infoLabel.text = LocManager.Instance.GetLocString(kTranslation.Current_Hero_Label);
        sCharView.gameObject.SetActive(useSacrificeView);
        characterView.gameObject.SetActive(!useSacrificeView);

        if (useSacrificeView)
        {
            sCharView.Configure(model);
        }
        else
        {
            characterView.Configure(model);
        }
        cStats.Configure(model, model.Talisman);
        sStats.Configure(model);
    }

    public void Configure(PlayerCharacterViewModel model)
    {
        // With a PlayerCharacterViewModel and a bool, the overload below is the exact match, so
        // this call takes the player path rather than the generic one.
        Configure(model, false);
    }

    public void Configure(PlayerCharacterViewModel model, bool useSacrificeView)
    {
        infoLabel.text = LocManager.Instance.GetLocString(kTranslation.Your_Hero_Label);

        sCharView.gameObject.SetActive(useSacrificeView);
        characterView.gameObject.SetActive(!useSacrificeView);
        if (useSacrificeView)
        {
            sCharView.Configure(model);
        }
        else
        {
            characterView.Configure(model);
        }
        cStats.Configure(model);
        // Locked past or future abilities show question marks, so each flag is the negation of the
        // player's unlock state.
        sStats.Configure(model,
            //params indicate whether we show question mark icons
            !BlackcombOnlineManager.Instance.Client.PlayerClient.Player.pastAbilitiesUnlocked,
            !BlackcombOnlineManager.Instance.Client.PlayerClient.Player.futureAbilitiesUnlocked
            );
    }

    public void Configure(UserInfo userInfo)
    {
        BlackcombRemoteCharacter charInfo = RemoteInventoryTools.ExtractRemoteCharacter(userInfo);

        PlayerCharacterViewModel model = new PlayerCharacterViewModel(charInfo.characterData);
        // Each metadata value is JSON text deserialized to a bool, so these unlock flags come from
        // the friend's data and not the local player's.
        bool pastUnlocked = JsonReader.Deserialize<bool>(userInfo.meta[MetaKeys.Player.kPastAbilitiesUnlocked]);
        bool futureUnlocked = JsonReader.Deserialize<bool>(userInfo.meta[MetaKeys.Player.kFutureAbilitiesUnlocked]);
        sCharView.gameObject.SetActive(false);
        characterView.gameObject.SetActive(true);
        characterView.Configure(model);
        cStats.Configure(model, FormatTalismanDefinitions(charInfo.talismanData));
        sStats.Configure(model, !pastUnlocked, !futureUnlocked);
        // The name token falls back to the raw id when username is null, and otherwise the name is
        // shown upper-cased.
        infoLabel.text = LocManager.Instance.GetSubstitutedLocString(kTranslation.Friend_Info_Format,
            new string[] { kTranslation.Friend_Info_Name_Token },
            new object[] { userInfo.username == null ? userInfo.id : userInfo.username.ToUpper() },
            true);
    }

    private SimTalismanDefinition[] FormatTalismanDefinitions(IItemDataProvider[] talismans)
    {
        SimTalismanDefinition[] defs = new SimTalismanDefinition[talismans.Length];
        for (int i = 0; i < talismans.Length; i++)
        {
            // ItemDef_Id is used as an index into the full talisman list, so it must fall within
            // that list's range. An empty talismans array gives an empty result.
            SimTalismanDefinition def = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman)[(int)talismans[i].ItemDef_Id] as SimTalismanDefinition;
            defs[i] = new SimTalismanDefinition(def, talismans[i].Level);
        }
        return defs;
    }

    [RagTagButton("Close_Btn")]
    public void OnClose()
    {       
        ScreenManager.Instance.PopScreen();
    }


    public void Update()
    {
        // Only the top screen reacts, so Escape does not close this popup while another screen
        // covers it.
        if (Input.GetKeyDown(KeyCode.Escape) && IsOnTop)
        {
            OnClose();
        }
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        if (ScreenManager.Instance.GetScreenBelow(this) is SacrificeScreen) // hacky, but other option is to have an event system that Sacrifice Screen could monitor, but do I want to invest the time in that?
        {
            CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
        }
        
    }
}

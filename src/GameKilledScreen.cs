using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro.Events;
using blackcomb.common.services.match;
using online.common.services.iap;
using online.common.services.itemtx;
using UnityEngine;
using online.client.bootstrap;
using Lornetro;


public class GameKilledScreen : BlackcombScreen
{
    private const long PremiumCurrencyItemDefId = 3003L;

    public UILabel premiumCurrencyLabel;
    public UILabel reviveCostLabel;

    [SerializeField]
    private GameObject starsContainer = null;

    [SerializeField]
    private UIButton retryButton = null;

    /// <summary>
    /// Flag that's set if the player revived after a fatal damage
    /// </summary>
    public bool Revived { private set; get; }
    
    /// <summary>
    /// UIScreen's OnPush
    /// </summary>
    public override void OnPush()
    {
        base.OnPush();

        Revived = false;

        retryButton.isEnabled = true;

        if (GameAccountManager.Exists && BlackcombOnlineManager.Instance != null && BlackcombOnlineManager.Instance.Client != null && BlackcombOnlineManager.Instance.Client.ItemTxClient != null)
        {
            premiumCurrencyLabel.text = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(PremiumCurrencyItemDefId).quantity.ToString();

            bool regularQuest = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest != null && !blackcomb.common.services.quest.BlackcombQuestValidator.IsEventWorld(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest) && !blackcomb.common.services.quest.BlackcombQuestValidator.IsRegularDungeon(BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo.quest);

            starsContainer.SafeSetActive(regularQuest);
        }

        Dictionary<int, SimTunableObject> allQuestsDefinitions = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
        SimQuestDefinition questDef = allQuestsDefinitions[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
        reviveCostLabel.text = questDef.reviveBattleCost.ToString();
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();

        premiumCurrencyLabel.text = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(PremiumCurrencyItemDefId).quantity.ToString();

        base.OnReturn(fromScreen);
    }

    /// <summary>
    /// Handler for revive button click
    /// </summary>
    public void OnReviveClicked ()
    {
        if (IsTransitioning)
        {
            return;
        }

        online.common.services.itemtx.ItemInstanceDTO currencyItem = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(PremiumCurrencyItemDefId);
        int currencyQuantity = currencyItem != null ? currencyItem.quantity : 0;
        Dictionary<int, SimTunableObject> allQuestsDefinitions = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
        SimQuestDefinition questDef = allQuestsDefinitions[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
        if (currencyQuantity < questDef.reviveBattleCost)
        {
            ShowNotEnoughPremiumPrompt();
            return;
        }

        retryButton.isEnabled = false;
        ScreenManager.Instance.PushScreen<BlockingScreen>();
        ScreenManager.Instance.DisableInput();

        BlackcombOnlineManager.Instance.Client.MatchClient.Revive()
            .WithSuccessHandler((resp) =>
            {
                retryButton.isEnabled = true;
                GameplayScreen gameplayScreen = ServiceLocator.Get<GameplayScreen>();
                gameplayScreen.SetActionButtonState(true);
                ScreenManager.Instance.PopScreen<BlockingScreen>();
                ScreenManager.Instance.EnableInput();
                if (!resp.txOutput.txInstanceOutputs.First().result.IsSuccessful())
                {
                    ShowNotEnoughPremiumPrompt();
                }
                else
                {
                    Revived = true;
                    PopMe();
                    Singleton<EventBus>.Instance.Send(new OnMatchRevive(resp.txOutput, (int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value));
                }
            })
            .WithFailureHandler(_OnGameResultFailure)
            .Execute(120f);
    }

    /// <summary>
    /// Handler for exit button click
    /// </summary>
    public void OnExitClicked ()
    {
        if (IsTransitioning)
        {
            return;
        }
        
        retryButton.isEnabled = false;
        Revived = false;
        PopMe();
    }

    private void ShowNotEnoughPremiumPrompt()
    {
        ScreenManager.Instance.PushScreen<GenericPopupTwo>().Fill(DisplayedErrorCodes.ER.PREMIUM_CURRENCY_LOW, DisplayedErrorCodes.ER.PREMIUM_CURRENCY_POPUP_WANNA_BUY, DisplayedErrorCodes.ER.PREMIUM_CURRENCY_POPUP_LETS_GO, null, DisplayedErrorCodes.ER.PREMIUM_CURRENCY_POPUP_NOT_NOW, () =>
        {
            StartCoroutine(OpenStore());
        });
    }

    private IEnumerator OpenStore()
    {
        ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), ERealMoneyCurrencyState.Premium);
        CurrencyOverlayScreen currencyOverlay = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();
        if (currencyOverlay == null || !currencyOverlay.isActiveAndEnabled)
        {
            currencyOverlay = ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }
        yield return null;
        currencyOverlay.UpdateSocialContainer(true);
    }

    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(DisplayedErrorCodes.ER.GAMEPLAY_APP_ERROR);
    private void _OnGameResultSuccess(BlackcombReviveResponse resp)
    {
        retryButton.isEnabled = true;
        GameplayScreen gameplayScreen = ServiceLocator.Get<GameplayScreen>();
        gameplayScreen.SetActionButtonState(true);
        ScreenManager.Instance.PopScreen<BlockingScreen>();
        ScreenManager.Instance.EnableInput();
        if (!resp.txOutput.txInstanceOutputs.First().result.IsSuccessful())
        {
            ShowNotEnoughPremiumPrompt();
        }
        else
        {
            Revived = true;
            PopMe();
            Singleton<EventBus>.Instance.Send(new OnMatchRevive(resp.txOutput, (int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value));
        }
    }

    private bool _OnGameResultFailure(IRequestInfo failedRequest, int reason, string description)
    {
        retryButton.isEnabled = true;
        ScreenManager.Instance.PopScreen<BlockingScreen>();

        ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.GAKI0), DisplayedErrorCodes.ER.GAMEPLAY_APP_ERROR, DisplayedErrorCodes.ER.GAMEPLAY_APP_ERROR_CONTENT);

        ScreenManager.Instance.EnableInput();
        return false;
    }
}

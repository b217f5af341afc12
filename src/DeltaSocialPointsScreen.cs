/*
 * Pop-up screen that lists social point rewards held by the online manager and shows their total.
 * OnPush builds one list element per reward and fills the description with the summed points. A
 * pop-up manager obtains the open action through GetOpenAction and registers a close callback with
 * SetCloseAction. Closing clears the shared reward list, pops the screen and runs that callback
 * once.
 */
using UnityEngine;
using TalviNia;
using TalviNia.Tags;
using blackcomb.common.services.match;
using PathologicalGames;
using System;
using System.Linq;

public class DeltaSocialPointsScreen : UIScreen, IPopUpManager
{

    [RagTag("Description_Label")]
    private UILabel descriptionLabel;

    [RagTag("Scroll View")]
    private UIScrollView scrollView;

    [RagTag("SocialPointsGrid")]
    private UIGrid socialPointsGrid;

    /// <summary>
    /// The same tagged object is read both as a grid and as an array, which generates the list
    /// elements.
    /// </summary>
    [RagTag("SocialPointsGrid")]
    private UIArray socialPointsArray;

    private Action onClosePointsScreen;

    public override void OnPush()
    {
        base.OnPush();

        var socialPointsList = BlackcombOnlineManager.Instance.SocialPointsReward;
        // With a null or empty list nothing is generated and the label keeps its text.
        if (!socialPointsList.IsNullOrEmpty())
        {
            socialPointsArray.Generate(socialPointsList, CreateViewGameObjectForSocialPoints);
            // The total is the sum over all entries; rewards of 10 and 25 points give 35.
            descriptionLabel.text = LocManager.Instance.GetSubstitutedLocString("᭜᭝ᭁ\u1B4D᭱᭽᭷᭿᭲ᭁ᭚᭻᭲᭪᭿᭎᭱᭷᭰᭪᭭ᭁ᭚᭻᭭᭽᭬᭷᭮᭪᭷᭱᭰ᭁᬬ", new string[] { "⛅⚚⚐⚔⚀⚏⚕⚈⚕⚘⚜" }, new object[] { socialPointsList.Sum(x => x.socialPoints) }, true);
        }
    }

    public void CreateViewGameObjectForSocialPoints(SocialPointsDto socialPointsDto, GameObject prefab)
    {
        UserListElement element = prefab.GetComponent<UserListElement>();
        element.Configure(socialPointsDto);
    }

    public Action GetOpenAction(string key)
    {
       // The key is ignored; every key opens this same screen.
       return OpenScreen;
    }

    public void SetCloseAction(Action action)
    {
        onClosePointsScreen = action;
    }

    private void OpenScreen()
    {
        ScreenManager.Instance.PushScreen<DeltaSocialPointsScreen>();
    }

    [RagTagButton("Close_Btn")]
    public void OnCloseButtonClick()
    {
        // The shared reward list is cleared so the same rewards are not shown again.
        BlackcombOnlineManager.Instance.SocialPointsReward.Clear();
        ScreenManager.Instance.PopScreen<DeltaSocialPointsScreen>();
        if (onClosePointsScreen != null)
        {
            onClosePointsScreen();
            // Cleared after running so the callback fires only once per SetCloseAction.
            onClosePointsScreen = null;
        }
    }

    [RagTagButton("Ok_Btn")]
    public void OnOkButtonClick()
    {
        // OK behaves exactly like close.
        OnCloseButtonClick();
    }
}

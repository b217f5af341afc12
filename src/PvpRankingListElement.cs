/*
 * Fills one PvP ranking row from a PvpRankingViewModel: it binds the user data, picks a rank style
 * and a background, and shows a representative character. The player's own row takes the character
 * from the local inventory, while a rival row builds it from that user's remote data.
 */
using blackcomb.common;
using online.common.services;
using online.common.services.itemtx;
using TalviNia.Tags;
using System.Linq;
using UnityEngine;

public class PvpRankingListElement : ScrollableListElement
{
    private UserDefContext context;

    private StateCollection rankModeCollection;

    [RagTag("ItemView")]
    private ItemView itemView;

    [RagTag("Container - Background")]
    private StateCollection backgroundCollection;

    private void Awake()
    {
        context = GetComponent<UserDefContext>();

        rankModeCollection = GetComponent<StateCollection>();
    }

    public override void Configure()
    {
        PvpRankingViewModel vm = Data as PvpRankingViewModel;

        if (vm.isCentered)
        {
            // Marks this row as the one the list should center on.
            scrollableList.centeredChild = transform;
        }

        context.Data = vm.userDef;

        // Ranks 0 to 2 get the special style; for example rank 2 is special, while rank 3 or -1 is
        // normal.
        if (vm.userDef.rank >= 0 && vm.userDef.rank < 3)
        {
            rankModeCollection.SetState("rank_mode_special", false);
        }
        else
        {
            rankModeCollection.SetState("rank_mode_normal", false);
        }

        // Rows without userInfo skip the background and character setup entirely.
        if (vm.userDef.userInfo != null)
        {
            // The current user's numeric id is compared as a string with the row's user id; a zero
            // result means this is the player's own row.
            bool playerUser = Singleton<APVPMatchManager>.Instance.CurrentUserDef.userId.ToString().CompareTo(vm.userDef.userInfo.id) == 0;

            backgroundCollection.SetState(playerUser ? "background_player" : "background_rival", false);

            if (playerUser)
            {
                // Falls back to the first owned character when no representative is set. With no
                // characters at all, the item view is left as it was.
                ItemInstanceDTO character = InventoryTools.GetRepCharacter() ?? InventoryTools.GetAllCharacters().FirstOrDefault();

                if (character != null)
                {
                    PlayerCharacterViewModel pCharacter = new PlayerCharacterViewModel(new ItemInstanceWrapper(character));

                    itemView.Configure(pCharacter, null, null);
                }
            }
            else
            {
                IItemDataProvider repCharacterInstance = RemoteInventoryTools.GetRepCharItemDataProvider(vm.userDef.userInfo);

                if (repCharacterInstance != null)
                {
                    PlayerCharacterViewModel pCharacter = new PlayerCharacterViewModel(repCharacterInstance);

                    itemView.Configure(pCharacter, null, null);
                }
            }
        }
    }

    [RagTagButton("Button - PlayerInfo")]
    public void OnPlayerInfoButton()
    {
    }
}

/*
 * Shows a player's saved progress next to their current online progress. InitSaveGameDesc reads
 * level and experience out of a save game description's JSON text into the "old" labels, falling
 * back to level 1 and 0 experience. It then fills the "today" labels from the online client's
 * current player record.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;
using blackcomb.common.services.players;
using TalviNia.Tags;
using online.common.services;
using online.common.services.accounts;

public class DataTransferScreenDecorator : MonoBehaviour
{
	[RagTag( "BS_PlayerLevel_Today" )]
	private UILabel newPlayerLevel;

	[RagTag( "BS_TotalExp_Today" )]
	private UILabel newPlayerExp;

	[RagTag( "BS_PlayerLevel_Old" )]
	private UILabel oldPlayerLevel;

	[RagTag( "BS_TotalExp_Old" )]
	private UILabel oldPlayerExp;

	[RagTag( "BS_DT_Today" )]
	private UILabel todayDate;

    public void InitUser(UserInfo oldUser)
    {
    }

    public void InitSaveGameDesc(SaveGameDescription description)
    {
        string playerLevel = "1";
        string playerExp = "0";

        // A null or empty save string keeps the "1" and "0" defaults. If the JSON lacks either
        // key, the dictionary indexer throws KeyNotFoundException.
        if (!string.IsNullOrEmpty(description.saveGameData))
        {
            Dictionary<string, object> saveData = JsonReader.Deserialize<Dictionary<string, object>>(description.saveGameData);
            playerLevel = saveData[SaveGameController.KEY_CUR_LVL].ToString();
            playerExp = saveData[SaveGameController.KEY_CUR_EXP].ToString();
        }

        oldPlayerLevel.text = playerLevel;
        oldPlayerExp.text = playerExp;

        BlackcombPlayerDTO dto = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;

        newPlayerLevel.text = dto.level.ToString();
        newPlayerExp.text = dto.experience.ToString();
        // lastPlayed is converted to local time before formatting, so the shown day follows the
        // device's time zone.
        todayDate.text = dto.lastPlayed.ToLocalTime().ToString("dd/MM/yyyy");
    }
}

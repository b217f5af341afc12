using System.Collections.Generic;
using Lornetro;
using blackcomb.common.services.players;
using TalviNia;


/// <summary>
/// Establece la configuración del TeamPanel (siempre asociado a una TeamSelectionScreen) del jugador.
/// </summary>
internal class PlayerTeamPanelModel : TeamPanel.IModel
{
    private Dictionary<int, SimTunableObject> characterTunableObjects;

    private TeamSelectionScreen teamSelectionScreen;

    private BlackcombPartyDTO party;

    private bool _ignoreExtraAllies;


    /// <summary>
    /// Constructor.
    /// </summary>
    public PlayerTeamPanelModel(BlackcombPartyDTO party, TeamSelectionScreen teamSelectionScreen = null, bool remove3rdAlly = true)
    {
        this.characterTunableObjects = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters);
        this.teamSelectionScreen = teamSelectionScreen;
        this.party = party;
        this._ignoreExtraAllies = remove3rdAlly;
    }


    /// <summary>
    /// Obtenemos el coste actual del equipo del jugador (suma del coste de los personajes de cada slot).
    /// </summary>
    /// <param name="panel">TeamPanel actual.</param>
    /// <returns>Coste actual del TeamPanel del jugador.</returns>
    public override int GetPartyCost(TeamPanel panel)
    {
        int cost = 0;
        var characterDataProviders = panel.GetSelectedCharacterData();
        for (int i = 0; i < characterDataProviders.Count; i++)
        {
            var cdp = characterDataProviders[i];

            //Omitimos continuar si es un aliado extra
            if (_ignoreExtraAllies && party.ally3SlotSequence != null && cdp.ItemSlot_Sequence == party.ally3SlotSequence.GetValueOrDefault())
                continue;
            
            //Sumamos el partyCost solo para personajes locales, el resto = 0
            if ( !cdp.IsLocal )
                continue;

            var character = characterTunableObjects[(int)cdp.ItemDef_Id] as SimCharacterDefinition;
            if ( character != null )
            {
                cost += character.partyCost;
            }
        }
        return cost;
    }


    /// <summary>
    /// Rellena cada slot del teamPanel con las skua escogidas por el jugador.
    /// </summary>
    /// <param name="panel">TeamPanel actual.</param>
    /// <param name="battleLineIndex">Solo para adversarios: Indica el índice de la battle line del slot con boss (-1 si no hay slot con boss).</param>
    /// <param name="showBossMarker">Solo para adversarios: Indica si se muestra el marcador del boss.</param>
    public override void LoadCharactersData(TeamPanel panel, int battleLineIndex = -1, bool showBossMarker = true)
    {

        if (teamSelectionScreen != null)
            teamSelectionScreen.ClearCharacterList();

        var allCharactersData = InventoryTools.GetAllCharacterDataProviders();
        var assignedCharacters = InventoryTools.GetAssignedCharacters(party, this._ignoreExtraAllies);

        for ( int i = 0; i < allCharactersData.Count; i++ )
        {

            var characterData = allCharactersData[i];

            if (!characterTunableObjects.ContainsKey((int)characterData.ItemDef_Id))
                continue;

            var charViewModel = new PlayerCharacterViewModel(characterData);

            if (charViewModel.Muted)
                continue;

            var charListElementModel = new CharacterListElement.CharacterListElementModel(charViewModel, false);

            for ( int j = 0; j < assignedCharacters.Length; j++ )
            {
                if ( assignedCharacters[ j ] == null )
                    continue;

                if ( characterData.Id == assignedCharacters[ j ].Id )
                {
                    var teamSlotNumber = InventoryTools.GetTeamSlotNumber( party, characterData );
                    if ( teamSlotNumber >= 0 )
                    {
                        panel.AddPlayerCharacterToSlot(charViewModel, teamSlotNumber);
                    }
                    else
                    {
                        GARLETORDebug.LogError("PlayerTeamPanelModel.LoadCharactersData. The assigned character is not set in team!");
                    }
                    charListElementModel.selected = true;
                    assignedCharacters [ j ] = null;
                    break;
                }
            }

            if ( teamSelectionScreen != null )
                teamSelectionScreen.AddToCharacterList( charListElementModel );

        }
    }

}

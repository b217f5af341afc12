using System.Collections.Generic;
using Lornetro;
using TalviNia;



/// <summary>
/// Establece la configuración de la pantalla de TeamSelectionScreen en el modo PvpDefense, usado para seleccionar los personajes que generarán los PvpPlayerServices
/// </summary>
public class PvpDefenseTeamSelectionModel : PvpDefenseTeamSelectionScreen.IModel
{  

	private Dictionary<int, Lornetro.SimTunableObject> characterTunableObjects;	// All character tunable objects indexed by iD

	private Dictionary<int, PlayerCharacterViewModel> assignedCharacters = new Dictionary<int, PlayerCharacterViewModel>();


	private List<CharacterListElement.CharacterListElementModel> characterListElements = new List<CharacterListElement.CharacterListElementModel>();


	public PvpDefenseTeamSelectionModel()
	{
		
	}

	/// <summary>
	/// Gets the assigned characters.
	/// </summary>
	/// <value>The assigned characters.</value>
	public Dictionary<int, PlayerCharacterViewModel> AssignedCharacters
	{
		get{ return this.assignedCharacters;}
	
	}

	/// <summary>
	/// Gets the character list elements.
	/// </summary>
	/// <value>The character list elements.</value>
	public List<CharacterListElement.CharacterListElementModel> CharacterListElements
	{
		get{ return this.characterListElements;}

	}

	/// <summary>
	/// Recalculate and get PartyCost
	/// </summary>
	public int GetPartyCost(PvpTeamView playerTeamView)
	{
		int partyCost = 0;
		foreach(long? longSlotId in playerTeamView.GetTeamSlotSeq())
		{
          if(longSlotId.HasValue)
          {
          		var charProvider = InventoryTools.GetCharacterDataProviderAtSlotSequence(longSlotId);
          		if(charProvider != null)
          		{
          			var characterDef = characterTunableObjects[(int)charProvider.ItemDef_Id] as SimCharacterDefinition;
          			if (characterDef != null)
					{
						partyCost += characterDef.partyCost;
					}
          		}
          }
		}
		return partyCost;
	}

	/// <summary>
	/// Establece si los personajes de la lista se pueden seleccionar.
	/// </summary>
	/// <param name="hasPartyCost">True cuando los personajes se pueden seleccionar.</param>
	public void CheckAbilityToDefend(bool hasPartyCost)
	{
		foreach(var listElement in this.characterListElements)
		{
			listElement.selectable = hasPartyCost;
		}
	}
   
	/// <summary>
	/// Cargamos la lista con todos los viewmodels de personajes disponibles para seleccionar.
	/// </summary>
	public override void LoadCharactersData()
	{
		if(!GameAccountManager.Exists)
			return;

		var defaultTeam = Singleton<APVPMatchManager>.Instance.DefenseTest ?? Singleton<APVPMatchManager>.Instance.DefenseTeam;

		this.characterListElements.Clear();
		characterTunableObjects = GameLoader.DataManager.GetAllTunableObjectsOfType( SimDataTypes.Characters );

		blackcomb.common.IItemDataProvider [] assignedCharactersFromPlayerDTO = null;
		if(defaultTeam != null)
		{
		    //Guardamos los personajes asignados a la party
		    assignedCharactersFromPlayerDTO = InventoryTools.GetAssignedCharacters(defaultTeam, false);
		    
		}
		

		//Store the All the characters owned
		var charactersDataProviders = InventoryTools.GetAllCharacterDataProviders();
		for ( int i = 0; i < charactersDataProviders.Count; i++ )
		{
			var characterDataProvider = charactersDataProviders[ i ];

			if ( !characterTunableObjects.ContainsKey( (int)characterDataProvider.ItemDef_Id ) )
				continue;

			var charViewModel = new PlayerCharacterViewModel(characterDataProvider);
			if (charViewModel.Muted)
				continue;
			var charListElementModel = new CharacterListElement.CharacterListElementModel(charViewModel, false);

			//Si se han escogido personajes para jugar, los guardamos en diccionario y seleccionamos los que correspondan
			if(defaultTeam != null)
				SelectAssignedCharacter(ref assignedCharactersFromPlayerDTO, ref charListElementModel, characterDataProvider, defaultTeam, charViewModel);

			this.characterListElements.Add(charListElementModel);
		}
	}

	/// <summary>
    /// Checkea el id del personaje con el array de personajes asignados a la partida, cada una tendrá un slot asociado
    /// </summary>
    /// <param name="assigned">Personajes escogidos.</param>
    /// <param name="listElement">Elemento asociado a la UI (para seleccionar o no).</param>
    /// <param name="characterDataProvider">Personaje que se esta checkeando si es el escogido por el usuario.</param>
    /// <param name="party">Equipo del jugador.</param>
    /// <param name="viewModel">ViewModel del personaje.</param>
    private void SelectAssignedCharacter( ref blackcomb.common.IItemDataProvider[] assigned, 
														ref CharacterListElement.CharacterListElementModel listElement, 
														blackcomb.common.IItemDataProvider characterDataProvider, 
														blackcomb.common.services.players.BlackcombPartyDTO party, 
														PlayerCharacterViewModel viewModel)
    {
        for ( var j = 0; j < assigned.Length; j++ )
        {
            if ( assigned[ j ] == null )
                continue;

            if ( characterDataProvider.Id == assigned[ j ].Id )
            {
                var teamSlotNumber = InventoryTools.GetTeamSlotNumber( party, characterDataProvider );
                if ( teamSlotNumber >= 0 )
                {
                    this.assignedCharacters.Add( teamSlotNumber, viewModel );
		    	}
                else
                {
                    GARLETORDebug.LogError( "DEFENSESCREENMODEL.SelectAssignedCharacter. The assigned character is not set in team!" );
                }
                listElement.selected = true;

               	   assigned[ j ] = null;
                break;
            }
        }

    }

}

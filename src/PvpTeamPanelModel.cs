using Lornetro;


/// <summary>
/// Establece la configuración del TeamPanel
/// </summary>
internal class PvpTeamPanelModel : TeamPanel.IModel
{
    private PvpTeamViewModel targetOpponent;

    public PvpTeamPanelModel(PvpTeamViewModel targetOpponent)
    {
        this.targetOpponent = targetOpponent;
    }

    /// <summary>
    /// Obtenemos el coste actual del equipo del jugador (suma del coste de los personajes de cada slot).
    /// </summary>
    /// <param name="panel">TeamPanel actual.</param>
    /// <returns>Coste actual del TeamPanel del jugador.</returns>
    public override int GetPartyCost(TeamPanel panel)
    {
        int cost = 0;
        foreach(var slot in panel.TeamSlots)
        {
            if( slot.IsDisplayingChar && 
                slot.characterModel != null )
            {
                cost += slot.characterModel.PartyCost;        
            }
        }
        return cost;
    }


    /// <summary>
    /// Rellena cada slot del teamPanel con las skua configuradas en el inicio para el combate.
    /// </summary>
    /// <param name="panel">TeamPanel actual.</param>
    /// <param name="battleLineIndex">Solo para adversarios: Indica el índice de la battle line del slot con boss (-1 si no hay slot con boss).</param>
    /// <param name="showBossMarker">Solo para adversarios: Indica si se muestra el marcador del boss.</param>
    public override void LoadCharactersData(TeamPanel panel, int battleLineIndex = -1, bool showBossMarker = true)
    {
        if(targetOpponent == null)
        	return;
		int index = 0;
		foreach(var character in this.targetOpponent.AssignedCharacters)
		{
			bool slot = panel.AddAICharacterToSlot(character, index);
			
			if(index == 0) // center
			{
				index += 2;
			}

			if(slot == true) // everything after the first member
			{
				index++;
			}
		}
        return;
    }
}

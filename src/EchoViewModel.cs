/*
 * Wraps an echo definition as a material view model and reports whether it is an ability power-up
 * echo.
 */
using Lornetro;

    public class EchoViewModel : MaterialViewModel 
    {
		public EchoViewModel() { }
		
        public EchoViewModel(Lornetro.SimEchoDefinition sed)
        {
            simDefinition = sed;
        }

        public EchoViewModel(long simDefId)
        {
            // Uses the id as a position in the list of all echo definitions, so the id must be a
            // valid index into that list.
            simDefinition = GameLoader.DataManager.GetAllTunableObjectsOfType (SimDataTypes.Echoes) [(int)simDefId] as SimEchoDefinition;
        }

        public SimEchoDefinition SimDefinition
        {
            get 
            { 
                return simDefinition as SimEchoDefinition;
            }
        }

        #region Public Members

        public bool IsAbilityEcho 
        {
            get { return SimDefinition.abilityPowerUp; }
        }

        #endregion

    }

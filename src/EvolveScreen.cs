/*
 * Shows the evolution panel for either a character or a talisman. Each InitializeScreen overload
 * sets the title, configures the panel with the model and attaches what runs on evolution success.
 * Start turns off the key-press pop once evolution is clicked, and OnClose does nothing while the
 * panel reports Evolving.
 */
using UnityEngine;
using System.Collections;
using TalviNia.Tags;
using Lornetro.Events;
using Lornetro;
using online.common.services.photon;

public class EvolveScreen : BlackcombScreen
{
	[RagTag("EvolvePanelWidget")]
	EvolvePanelWidget evolvePanelDisplay;
	[RagTag("Result_Title_Label")]
	UILabel titleLabel;

	// Use this for initialization
	void Start ()
	{
		// Once evolution starts, the key that would pop this screen is disabled, and nothing here
		// turns it back on.
		evolvePanelDisplay.OnEvolutionClick += () => {
			BlackcombPopScreenOnKeyPress popScreenKey = GetComponent<BlackcombPopScreenOnKeyPress>();
			if(popScreenKey != null) {
				popScreenKey.IsEnabled = false;
			}
		};
	}

	public void InitializeScreen(PlayerCharacterViewModel pModel, System.Action cb)
	{
		titleLabel.text = TalviNia.LocManager.Instance.GetLocString( "Character_evolution" );
		evolvePanelDisplay.Configure(pModel);
		// On character success the inventory screen is flagged as updated before the caller's
		// callback runs and the evolved event is sent.
		evolvePanelDisplay.OnEvolutionSuccess = () => {
			BlackcombServiceLocator.Get<InventoryScreen>().CharacterWasUpdated = true;
			cb();

			Singleton<EventBus>.Instance.Send<CharacterEvent>(new CharacterEvolvedEvent(pModel.ItemDTO));
		};
	}

	public void InitializeScreen(PlayerTalismanViewModel tModel, System.Action cb)
	{
		titleLabel.text = TalviNia.LocManager.Instance.GetLocString( AuthenticatePhotonClientResponse.StopAllConnections("⒞⒂⒔⒎⒝⒄⒇⒝⒎⒘⒈⒙⒎⒎⒅⒔⒟⒊⒇⒂⒘⒆⒊⒅⒔⒎⒝⒄⒇⒞⒟⒂⒄⒅", 9419) );
		evolvePanelDisplay.Configure(tModel);
		// The talisman path pops this screen itself once the panel stops evolving, and runs the
		// inventory's level-up sequences right away.
		evolvePanelDisplay.OnEvolutionSuccess = () => {
			cb();

			StartCoroutine(WaitEvolutionToClose());

			BlackcombServiceLocator.Get<InventoryScreen>().ProcessLevelUpSequences();

			Singleton<EventBus>.Instance.Send<TalismanEvent>(new TalismanEvolvedEvent(tModel.ItemDTO));
		};
	}

	IEnumerator WaitEvolutionToClose()
	{
		while(evolvePanelDisplay.Evolving) {
			yield return null;
		}
		// on talisman level up with the talisman side panel, the side panel was getting pushed and poped during initialization due this is screen being on the stack
		ScreenManager.Instance.PopScreen();
	}

	[RagTagButton("Close_Btn")]
	public void OnClose()
	{
		if(!evolvePanelDisplay.Evolving) {
			ScreenManager.Instance.PopScreen();
		}
	}

	public override void OnReturn(UIScreen fromScreen)
	{
		// The currency overlay is shown again only when returning from
		// CharacterPresentationScreen.
		if(fromScreen.GetType() == typeof(CharacterPresentationScreen)) {
			ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		}
		base.OnReturn(fromScreen);
	}

}

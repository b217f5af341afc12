/*
 * Creates one interaction component per event, wires it to the character animator and to its own
 * outcome events, and tears it down once it reports a result. SetInteraction must run first: it
 * builds the component from the event's tunable data and subscribes BeginInteraction to the
 * animator, so gameplay starts only when the character reaches its interaction animation. When the
 * interaction raises OnFinish, the result goes to the gameplay input manager for non-remote
 * players, hints and tutorial events are sent, and the interaction's game object is destroyed.
 * Interaction and CharacterAnimator hold the current interaction and the animator driving it.
 */
using Lornetro;
using TutorialEventType = TutorialEvents;

using GARLETOR;

using UnityEngine;



/**
* Handles all interactions.
* This instance is in charge of initializing and providing end results of interactions.
* Each interaction has different type of input devices,
* You must specify on which characterAimator the interaction should be played in and
* from where inputs should be handled from.
*/
public partial class InteractionManager : MonoBehaviour
{
   /** Defines the parent under which all the interaction related visuals exist. */
   public Transform interactionContainer = null;

   /// <summary>
   /// When true, the gameplay screen's interaction debug view is prepared in SetInteraction, shown
   /// in BeginInteraction and closed in OnInteractionFinish.
   /// </summary>
   public bool showDebug = true;



   /// <summary>
   /// Set by SetInteraction and set back to null by OnInteractionFinish once its game object is
   /// destroyed, so it is null between interactions.
   /// </summary>
   public AbstractInteraction Interaction { get; private set; }

   /// <summary>
   /// Taken from the agent in SetInteraction and kept after the interaction ends, so OnDestroy can
   /// still unsubscribe from it.
   /// </summary>
   public CharacterAnimator CharacterAnimator { get; private set; }

   public InteractionHintSystem HintSystem { get; private set; }



   private void Awake()
   {
      // Read from this same game object; BeginInteraction and OnInteractionFinish call it for
      // local players, so the component has to be present there.
      this.HintSystem = this.GetComponent<InteractionHintSystem>();
   } // Awake

   private void OnDestroy()
   {
      // Handlers are still attached only if this object is destroyed before OnInteractionFinish
      // ran; otherwise they were already removed there.
      if( this.Interaction != null )
      {
         this.Interaction.OnFinish -= this.OnInteractionFinish;

         this.Interaction.OnInput -= this.OnInteractionInput;
         this.Interaction.OnReachPerfectEvent -= this.OnInteractionReachPerfect;
         this.Interaction.OnReachGoodEvent -= this.OnInteractionReachGood;
         this.Interaction.OnReachOkEvent -= this.OnInteractionReachOk;
      }

      // Drops the begin hook in case the animator never raised its interaction animation; removing
      // a handler that is not subscribed does nothing.
      if( this.CharacterAnimator != null )
      {
         CharacterAnimator.OnInteractionAnimation -= this.BeginInteraction;
      }
   } // OnDestroy

   /**
    * Fires when a given SimObject hits its interaction clip.
    * Given the clip, certain behaviors can be triggered.
    */
   public void BeginInteraction()
   {
      // Unsubscribes itself first so a later interaction animation cannot begin the same
      // interaction again; SetInteraction subscribes again for the next one.
      this.CharacterAnimator.OnInteractionAnimation -= this.BeginInteraction;

      if( this.Interaction.IsLocalPlayer )
      {
         this.HintSystem.OnInteractionStart( this.Interaction );
      }

      // If Begin finishes at once (InteractionRapidTapPowerup does for some agents),
      // OnInteractionFinish runs inside this call and Interaction is null afterwards, so nothing
      // below uses it.
      this.Interaction.Begin();

      if( this.showDebug )
      {
         GameplayScreen _gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
         _gameplayScreen.ShowInteractionDebug();
         _gameplayScreen.BeginInteractionDebug();
      }
   } // BeginInteraction

   /**
    * Fires when the interaction gameplay for a SimObject has ended.
    */
   public void OnInteractionFinish()
   {
      CameraManager.Instance.OnInteractionFinished();

      // Handlers are removed before the object is destroyed so no further event from this
      // interaction reaches the manager.
      this.Interaction.OnFinish -= this.OnInteractionFinish;

      this.Interaction.OnInput -= this.OnInteractionInput;
      this.Interaction.OnReachPerfectEvent -= this.OnInteractionReachPerfect;
      this.Interaction.OnReachGoodEvent -= this.OnInteractionReachGood;
      this.Interaction.OnReachOkEvent -= this.OnInteractionReachOk;

      // Remote players' results are not inserted here; every other interaction records its result
      // and, during a replay, tells the simulation its visuals are done.
      if( !this.Interaction.IsRemotePlayer )
      {
         GameplayServiceLocatorHelper.Get<GameplayInputManager>().InsertInteractionResult(
            this.Interaction.Result
         );
         this.TickSimForReplays();
      }

      if( this.Interaction.IsLocalPlayer )
      {
         this.HintSystem.OnInteractionFinish( this.Interaction );
      }

      CharacterAnimator.ForceExit( true );

      if( this.showDebug )
      {
         GameplayServiceLocatorHelper.Get<GameplayScreen>().FinishInteractionDebug();
      }

      BlackcombTutorialManager btm;
      btm = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
      btm.SendTutorialEvent( TutorialEventType.OnInteractionFinished );

      // Destroy is the last use of Interaction; clearing the property marks that no interaction is
      // live, which OnDestroy and TickSimForReplays check.
      GameObject.Destroy( this.Interaction.gameObject );
      this.Interaction = null;
   } // OnInteractionFinish

   /** Initializes an interaction from Event configuration. */
   public void SetInteraction(
      VisualPlayerAgent agent,
      VisualPlayerAgent target,
      int eventBehaviourId,
      bool isAutoResult,
      bool isRemotePlayer = false,
      bool isReplay = false
   )
   {
      // The interaction is created now but begins only when this animator raises
      // OnInteractionAnimation.
      this.CharacterAnimator = agent.characterAnimator;
      this.CharacterAnimator.OnInteractionAnimation += this.BeginInteraction;

      // The event id selects tunable data whose interactionType picks the component and whose
      // interactionData is passed to Init; data of another type becomes null through the as cast.
      InteractionEventScriptableObject eventScriptableObject = TunableScriptableObjectDatabase.Instance
                                                                  .GetTunableObjectBySID( eventBehaviourId )
                                                               as InteractionEventScriptableObject;

      GameObject interactionGameObject = new GameObject();

      // It uses the interactionType as an index for a set of interaction types.
      // Make sure they match.
      System.Type interactionComponentType = InteractionManager.GetInteractionInfoFromEnumType( eventScriptableObject.interactionType ).interactionType;
      // Example: RAPID_TAP_POWERUP maps to InteractionRapidTapPowerup, which is added to a fresh
      // game object and parented under interactionContainer.
      this.Interaction = interactionGameObject.AddComponent( interactionComponentType ) as AbstractInteraction;
      this.Interaction.IsAutoResult = isAutoResult;
      this.Interaction.IsRemotePlayer = isRemotePlayer;
      this.Interaction.IsReplay = isReplay;
      this.Interaction.transform.parent = this.interactionContainer;

      this.Interaction.OnFinish += this.OnInteractionFinish;

      this.Interaction.OnInput += this.OnInteractionInput;
      this.Interaction.OnReachPerfectEvent += this.OnInteractionReachPerfect;
      this.Interaction.OnReachGoodEvent += this.OnInteractionReachGood;
      this.Interaction.OnReachOkEvent += this.OnInteractionReachOk;

      // Agent, Target and the flags above are all set before Init runs with the event's data.
      this.Interaction.Agent = agent;
      this.Interaction.Target = target;
      LastInteractionType = this.Interaction.Type;
      this.Interaction.Init( eventScriptableObject.interactionData );

      if( this.showDebug )
      {
         GameplayServiceLocatorHelper.Get<GameplayScreen>().PrepareInteractionDebug( this.Interaction );
      }
   } // SetInteraction

   /**
    * Update button/touch type interaction based on score threshold
    */
   public static InteractionResultType EvaluateTapBlock( InteractionScoreTierTap score, float inputTime, float timeLength )
   {
      // Turns input time into a percentage of the length and compares it with the tier thresholds.
      // Example: perfect 90, good 60, inputTime 75, timeLength 100 gives 75, above 60 but not
      // above 90, so GOOD. Both tests are strict, so a value equal to a threshold falls to the
      // lower tier. With timeLength 0 the float division gives infinity for positive input
      // (PERFECT) and NaN for zero input (OK).
      float currentPercentOfTimeLength = 100 * inputTime / timeLength;

      if( currentPercentOfTimeLength > score.perfect )
      {
         return InteractionResultType.PERFECT;
      }
      else if( currentPercentOfTimeLength > score.good )
      {
         return InteractionResultType.GOOD;
      }
      else
      {
         return InteractionResultType.OK;
      }
   } // EvaluateTapBlock

   public static InteractionTypeInfo GetInteractionInfoFromEnumType( InteractionType interactionType )
   {
      // There's an exact one-to-one relationship between these.
      switch( interactionType )
      {
         case InteractionType.TAP_SINGLE:
            return new InteractionTypeInfo( typeof( InteractionTapSingle ), typeof( InteractionDataTapSingle ), typeof( InteractionVisualTapSingle ) );
         case InteractionType.TAP_SUCCESSIVE_FIXED:
            return new InteractionTypeInfo( typeof( InteractionTapSuccessiveFixed ), typeof( InteractionDataTapSuccessiveFixed ), typeof( InteractionVisualTapSuccessiveFixed ) );
         case InteractionType.RAPID_TAP_POWERUP:
            return new InteractionTypeInfo( typeof( InteractionRapidTapPowerup ), typeof( InteractionDataRapidTapPowerup ), typeof( InteractionVisualRapidTapPowerup ) );
         case InteractionType.lgcy_SWIPE_RAPID_DIRECTIONAL:
            return new InteractionTypeInfo( typeof( InteractionSwipeRapidDirectional ), typeof( InteractionDataSwipeRapidDirectional ), typeof( InteractionVisualSwipeRapidDirectional ) );
         case InteractionType.lgcy_RAPID_TAP_SUCCESSIVE:
            return new InteractionTypeInfo( typeof( InteractionRapidTapSuccessive ), typeof( InteractionDataRapidTapSuccessive ), typeof( InteractionVisualRapidTapSuccessive ) );
         case InteractionType.lgcy_SWIPE_RAPID_SUCCESSIVE:
            return new InteractionTypeInfo( typeof( InteractionSwipeRapidSuccessive ), typeof( InteractionDataSwipeRapidSuccessive ), typeof( InteractionVisualSwipeRapidSuccessive ) );
         case InteractionType.lgcy_SWIPE_DIRECTIONAL_INTERVAL:
            return new InteractionTypeInfo( typeof( InteractionSwipeDirectionalInterval ), typeof( InteractionDataSwipeDirectionalInterval ), typeof( InteractionVisualSwipeDirectionalInterval ) );
         case InteractionType.lgcy_ROULETTE:
            return new InteractionTypeInfo( typeof( InteractionRoulette ), typeof( InteractionDataRoulette ), typeof( InteractionVisualRoulette ) );
         case InteractionType.lgcy_ROULETTE_BAR:
            return new InteractionTypeInfo( typeof( InteractionRouletteBar ), typeof( InteractionDataRouletteBar ), typeof( InteractionVisualRouletteBar ) );
         // Unknown values are logged and fall back to the single-tap types, so the caller still
         // gets a component type to add.
         default:
            GARLETORDebug.LogError( "GetInteractionInfoFromEnumType not implemented for enum: " + interactionType );
            return new InteractionTypeInfo( typeof( InteractionTapSingle ), typeof( InteractionDataTapSingle ), typeof( InteractionVisualTapSingle ) );
      }
   } // GetInteractionInfoFromEnumType

   private void OnInteractionInput( InteractionResultType resultType, object o )
   {
      // Only the two successive multi-event types record an entry per OnInput; for other types,
      // such as the rapid tap powerup that raises OnInput every frame, this does nothing.
      if( InteractionManager.IsInteractionMultiEvent( this.Interaction ) )
      {
         GameplayServiceLocatorHelper.Get<GameplayInputManager>().InsertInteractionInput( -1 );
         this.TickSimForReplays();
      }
   } // OnInteractionInput

   private void OnInteractionReachOk()
   {
      BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent( TutorialEventType.OnReachOK );
   } // OnInteractionReachOk

   private void OnInteractionReachGood()
   {
      BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent( TutorialEventType.OnReachGood );
   } // OnInteractionReachGood

   private void OnInteractionReachPerfect()
   {
      BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent( TutorialEventType.OnReachPerfect );
   } // OnInteractionReachPerfect

   public static bool IsInteractionMultiEvent( AbstractInteraction interaction )
   {
      return interaction.Type == InteractionType.lgcy_RAPID_TAP_SUCCESSIVE || interaction.Type == InteractionType.lgcy_SWIPE_RAPID_SUCCESSIVE;
   } // IsInteractionMultiEvent

   private void TickSimForReplays()
   {
      // Does nothing outside replays or after the interaction has been cleared.
      if( this.Interaction != null && this.Interaction.IsReplay )
      {
         BlackcombServiceLocator.Get<BlackUnitySim>().OnVisualsCompleted();
      }
   } // TickSimForReplays
} // InteractionManager

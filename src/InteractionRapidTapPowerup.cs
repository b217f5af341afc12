/*
 * Runs a rapid-tap interaction where each tap raises a score kept between 0 and 100 that decays
 * over time until it reaches the perfect threshold, after which it holds. Every frame in the input
 * window, Update drives the animator blend, tier VFX, indicator particle size and loop volume from
 * the score and reports it through OnInput. Begin subscribes to animator state events and starts
 * the audio loop; Finish turns the final score into a result tier through
 * InteractionManager.EvaluateTapBlock, cleans up visuals and raises OnFinish. Reaching perfect
 * while the animation is in its input state ends the interaction 0.2 s later.
 */
using Lornetro;
using AgentType = Lornetro.SimAgentTypes;

using GARLETOR;

using System.Collections;

using UnityEngine;
using Game.UI;



/**
* Represents repeated-taps to determine a single interaction event result.
* Accurate presses increases the powerup scale
*/
public class InteractionRapidTapPowerup : AbstractInteraction
{
   /** Time before a tap VFX of the same tier can be shown again. */
   public float coolDown = 2;


   /** The current interaction accuracy score. */
   private float score = 0;

   /// <summary>
   /// 100 divided by the perfect threshold; times score/100 it gives the score as a fraction of
   /// perfect, so the indicator reaches full size at perfect. Example: perfect 80 gives 1.25.
   /// </summary>
   private float scoreAtPerfectRatio = 0;

   /// <summary>
   /// Blend value for auto results: grows by 0.2 per second of input time, e.g. 0.6 after 3 s.
   /// </summary>
   private float AutoScore;

   /// <summary>
   /// Seconds spent in the input window; once past 1 s an auto result switches the blend to
   /// AutoScore.
   /// </summary>
   private float AutoScoreTimer;

   /** Flags that the touch device is currently pressed. */
   private bool isDown = false;

   /** Flags that the player has tapped at least once. */
   private bool hasInputted = false;

   /** A "preview" visual indicating target tap location. */
   private Transform indicatorVfx = null;

   private ParticleSystem indicatorParticalSystem = null;

   private ParticleSystem.Particle[] indicatorParticles = null;

   private float indicatorVfxMaxScale = 0;

   private float indicatorVfxMinScale = 0;

   private float indicatorVfxMaxScale_adjusted = 0;

   /// <summary>
   /// Set once, on the first frame the score reaches perfect; together with isAnimationInputState
   /// it decides when to finish early.
   /// </summary>
   private bool hasReachedPerfect = false;

   /// <summary>
   /// Set when the animator enters its input state; from then on reaching perfect finishes early.
   /// </summary>
   private bool isAnimationInputState = false;

   private Transform onTapVFX_GOOD = null;

   private Transform onTapVFX_PERFECT = null;

   /// <summary>
   /// Seconds left before the GOOD or PERFECT tap VFX may be shown again; counted down with the VFX
   /// clock.
   /// </summary>
   private float goodCoolDown = 0;

   private float perfectCoolDown = 0;

   private float cameraLerpPercent = 0;



   public override InteractionType Type { get { return InteractionType.RAPID_TAP_POWERUP; } }

   public InteractionDataRapidTapPowerup Data { get { return base.Data as InteractionDataRapidTapPowerup; } }



   private void Awake()
   {
   } // Awake

   private void Start()
   {
      // Create Indicator particle effects.
      if( this.Data.indicatorVFX.prefab != null && this.IsLocalPlayer )
      {
         GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX( this.Data.tapVFX.prefab, this.Agent, this.Data.tapVFX.joint );

         this.indicatorVfx = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX( this.Data.indicatorVFX.prefab, this.Agent, this.Data.indicatorVFX.joint );
         this.indicatorParticalSystem = this.indicatorVfx.GetComponentInChildren<ParticleSystem>();

         // Sized to the system's maximum so GetParticles can return every live particle.
         this.indicatorParticles = new ParticleSystem.Particle[this.indicatorParticalSystem.main.maxParticles];

         this.indicatorVfxMaxScale = this.indicatorParticalSystem.main.startSize.constant;
         // Indicator size runs from min to max; e.g. max start size 2 and normalized start 0.25
         // give min 0.5 and a span of 1.5.
         this.indicatorVfxMinScale = this.Data.indicatorVfxStartScaleNormalized * this.indicatorVfxMaxScale;

         this.indicatorVfxMaxScale_adjusted = this.indicatorVfxMaxScale - this.indicatorVfxMinScale;

         // Particles already alive are shrunk to the minimum so the indicator starts small.
         int particlesCount = this.indicatorParticalSystem.GetParticles( this.indicatorParticles );
         for( int i = 0; i < particlesCount; i++ )
         {
            this.indicatorParticles[i].startSize = this.indicatorVfxMinScale;
         }
         this.indicatorParticalSystem.SetParticles( this.indicatorParticles, particlesCount ); ;
      }

      this.scoreAtPerfectRatio = 100.0f / this.Data.scoreTier.perfect;
      this.hasInputted = false;
      this.goodCoolDown = this.perfectCoolDown = 0;
   } // Start

   private void CameraLerpBlend( float percent )
   {
      float rate = this.Data.cameraLerpMinRate * ( 1.0f - percent ) + this.Data.cameraLerpMaxRate * percent;
      this.cameraLerpPercent += Time.deltaTime * rate;
      this.cameraLerpPercent = Mathf.Clamp01( this.cameraLerpPercent );
      CameraManager.Instance.SetBlend( this.cameraLerpPercent );
   } // CameraLerpBlend

   private void UpdateVFX( ref Transform vfx, VFXInfo info )
   {
      if( info != null )
      {
         if( vfx == null )
         {
            // The VFX is spawned the first time and later only reactivated, since Finish just
            // deactivates it; a null info shows nothing.
            vfx = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX( info.prefab, this.Agent, info.joint );
         }
         else if( vfx != null )
         {
            vfx.gameObject.SetActive( true );
         }
      }
   } // UpdateVFX

   protected override void Update()
   {
      using( TalviNia.Benchmark.Start( "Interaction(RapidTapPowerup)::Update" ) )
      {
         base.Update();

         // Outside play or the input window the score neither decays nor drives any visual.
         if( !this.IsPlaying || !this.IsInputTime )
         {
            return;
         }

         // Decay applies only below perfect, so a perfect score holds; e.g. decayRate 20 lowers a
         // score of 50 to 49 over 0.05 s.
         if( this.score < this.Data.scoreTier.perfect )
         {
            this.score -= Time.deltaTime * this.Data.decayRate;
         }

         if( this.score < 0 )
         {
            this.score = 0;
         }

         float percentage = this.score * 0.01f;

         this.AutoScore += Time.deltaTime * 0.2f;
         this.AutoScoreTimer += Time.deltaTime;

         // For an auto result the score drives the blend during the first second, then the
         // time-based AutoScore takes over.
         if( this.IsAutoResult && this.AutoScoreTimer > 1.0f )
         {
            this.animator.SetInteractionBlend( this.AutoScore, true );
         }
         else
         {
            this.animator.SetInteractionBlend( percentage, true );
         }

         if( this.IsLocalPlayer )
         {
            // The cooldown is reset on every frame the score stays in a tier, so its VFX shows
            // again only after the score has been out of that tier for coolDown seconds.
            if( this.score > this.Data.scoreTier.perfect )
            {
               if( this.perfectCoolDown <= 0 )
               {
                  this.UpdateVFX( ref this.onTapVFX_PERFECT, this.Data.onTapVFX_PERFECT );
               }
               this.perfectCoolDown = this.coolDown;
            }
            else if( this.score > this.Data.scoreTier.good )
            {
               if( this.goodCoolDown <= 0 )
               {
                  this.UpdateVFX( ref this.onTapVFX_GOOD, this.Data.onTapVFX_GOOD );
               }
               this.goodCoolDown = this.coolDown;
            }

            if( this.goodCoolDown > 0 )
            {
               this.goodCoolDown -= TimeKeeper.VFX.deltaTime;
            }
            if( this.perfectCoolDown > 0 )
            {
               this.perfectCoolDown -= TimeKeeper.VFX.deltaTime;
            }

            // Scale the indicator visual with the current score
            if( this.indicatorVfx != null )
            {
               int particlesCount = this.indicatorParticalSystem.GetParticles( this.indicatorParticles );
               for( int i = 0; i < particlesCount; i++ )
               {
                  // Example with min 0.5, span 1.5 and perfect 80: score 40 gives 0.5 + 1.5 × 1.25
                  // × 0.4 = 1.25; scores above perfect clamp to the maximum.
                  this.indicatorParticles[i].startSize = this.indicatorVfxMinScale + this.indicatorVfxMaxScale_adjusted * ( this.scoreAtPerfectRatio * percentage );
                  if( this.indicatorParticles[i].startSize < this.indicatorVfxMinScale )
                  {
                     this.indicatorParticles[i].startSize = this.indicatorVfxMinScale;
                  }
                  else if( this.indicatorParticles[i].startSize > this.indicatorVfxMaxScale )
                  {
                     this.indicatorParticles[i].startSize = this.indicatorVfxMaxScale;
                  }
               }
               this.indicatorParticalSystem.SetParticles( this.indicatorParticles, particlesCount ); ;
            }

            // Change volume based on performance percentage
            ModifyAudio();
         }

         // Flags the first time perfect is reached
         if( this.score >= this.Data.scoreTier.perfect && !this.hasReachedPerfect )
         {
            this.hasReachedPerfect = true;

            // When Input State, end immediately of if score maxed out.
            if( this.isAnimationInputState )
            {
               // hasReachedPerfect lets Update start this at most once; if the input state has not
               // begun yet, OnEnterInput starts it instead.
               this.StartCoroutine( this.TriggerEarlyFinish() );
            }
         }

         if( this.OnInput != null )
         {
            // The score goes out each frame as a one-element array with an INVALID tier;
            // InteractionManager acts on it only for multi-event types, which this type is not.
            this.OnInput( InteractionResultType.INVALID, new float[] { this.score } );
         }
      } // using
   } // Update

   public override void Begin()
   {
      base.Begin();
      this.hasInputted = false;
      this.AddListeners();

      // Picks the Eddie loop for that agent type and the ally loop for every other type; a missing
      // clip plays nothing.
      if( this.Agent.simObject.agentType == AgentType.Eddie )
      {
         if( this.Data.eddieInteractionAudioLoop != null )
         {
            Singleton<AudioManager>.Instance.PlaySound( this.Data.eddieInteractionAudioLoop.gameObject, this.transform );
         }
      }
      else
      {
         if( this.Data.allyInteractionAudioLoop != null )
         {
            Singleton<AudioManager>.Instance.PlaySound( this.Data.allyInteractionAudioLoop.gameObject, this.transform );
         }
      }

      if( this.Agent.IsLargerThanNormal
      && this.Agent.simObject.faction == FactionType.Team2
      && !this.Agent.IsAnimatingPowerInteraction )
      {
         // Such agents finish inside Begin before any tap can register, so Finish settles the
         // result from the current score.
         this.Finish();
      }
   } // Begin

   public override void Finish()
   {
      // The cleanup below runs before OnFinish, whose handler in InteractionManager destroys this
      // object and clears its reference.
      base.Finish();

      Singleton<AudioManager>.Instance.StopModifiableAudioLoop();

      this.RemoveListeners();

      // Determine the result.
      this.ScoreTier = InteractionManager.EvaluateTapBlock( this.Data.scoreTier, this.score, 100 );

      // Hasn't inputted yet? Finishing early.
      if( this.ScoreTier != InteractionResultType.PERFECT
      && !this.hasInputted )
      {
         // A perfect score keeps its tier even without taps; any other score with no tap becomes
         // LATE.
         this.ScoreTier = InteractionResultType.LATE;
      }

      if( this.indicatorVfx != null )
      {
         GameplayServiceLocatorHelper.Get<VFXManager>().ExpireVFX( this.indicatorVfx );
      }

      if( this.indicatorParticalSystem != null )
      {
         this.indicatorParticalSystem.Stop();
         this.indicatorParticalSystem.Clear();
      }

      if( this.onTapVFX_GOOD != null )
      {
         this.onTapVFX_GOOD.gameObject.SetActive( false );
      }

      if( this.onTapVFX_PERFECT != null )
      {
         this.onTapVFX_PERFECT.gameObject.SetActive( false );
      }

      if( this.OnFinish != null )
      {
         this.OnFinish();
      }
   } // Finish

   private void OnDestroy()
   {
      // Covers destruction before Finish; after Finish this repeats the removal, and removing
      // absent handlers does nothing.
      this.RemoveListeners();
   } // OnDestroy

   private void AddListeners()
   {
      this.animator.OnEnterAntic += this.OnEnterAntic;
      this.animator.OnEnterInput += this.OnEnterInput;
   } // AddListeners

   private void RemoveListeners()
   {
      this.animator.OnEnterAntic -= this.OnEnterAntic;
      this.animator.OnEnterInput -= this.OnEnterInput;
   } // RemoveListeners

   private void OnEnterAntic()
   {
   } // OnEnterAntic

   /**
    * When the character is playing the input animation state.
    * If perfect was already reached, finishes early.
    */
   private void OnEnterInput()
   {
      if( this.hasReachedPerfect )
      {
         this.StartCoroutine( this.TriggerEarlyFinish() );
      }
      this.isAnimationInputState = true;
   } // OnEnterInput

   public override void OnTouch( Gesture gesture )
   {
      // isDown requires a release between taps, so holding the screen counts as one tap.
      if( this.isDown || !this.IsPlaying || !this.IsInputTime )
      {
         return;
      }

      this.isDown = true;

      this.EvaluateInput();
   } // OnTouch

   public override void OnTouchUp( Gesture gesture )
   {
      this.isDown = false;
   } // OnTouchUp

   protected override void EvaluateInput()
   {
      float timeScale = Singleton<TimeManager>.Instance.GetTimeScale();
      // Each tap adds powerupRate scaled by the current time scale; e.g. rate 10 at scale 1
      // reaches the cap of 100 in ten taps without decay.
      this.score += this.Data.powerupRate * timeScale;
      if( !this.hasInputted )
      {
         this.hasInputted = true;
      }

      if( this.score > 100.0f )
      {
         this.score = 100.0f;
      }
   } // EvaluateInput

   private IEnumerator TriggerEarlyFinish()
   {
      // WaitForSeconds uses scaled time, so the delay stretches or shrinks with the time scale.
      yield return new WaitForSeconds( 0.2f );
      this.Finish();
   } // TriggerEarlyFinish

   /**
    * Changes the volume of the interaction loop with the score.
    */
   private void ModifyAudio()
   {
      AudioSource loopAudio = Singleton<AudioManager>.Instance.ModifiableLoop;
      if( loopAudio != null )
      {
         // Volume follows the score linearly: 0 is silent, 100 is full volume.
         loopAudio.volume = this.score * 0.01f;
      }
   } // ModifyAudio
} // InteractionRapidTapPowerup

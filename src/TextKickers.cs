/*
 * Shows floating combat text ("kickers") for damage, misses, heals, resource gains, interaction
 * results and loot, drawing pooled label prefabs from a SpawnPool and placing them in UI space
 * above world positions. Damage and miss labels are not shown at once: AddDamageLabel queues them
 * per agent with a timer entry, and Update releases one label per agent when its timer runs out.
 * Every spawn goes through the full Spawn overload. That overload positions the label, styles it,
 * restarts its tweens and despawns it when the longest tween finishes. Start must run first,
 * because it resolves the pool, the screen, the cached callback and the buffer that everything
 * else uses.
 */
using UnityEngine;
using TalviNia;
using PathologicalGames;
using System;
using System.Collections.Generic;

[RequireComponent(typeof (SpawnPool))]
public partial class TextKickers : MonoBehaviour
{
	/// <summary>
	/// When false, SpawnInteractionResultLabel returns without spawning anything; Start sets it to
	/// true.
	/// </summary>
	public bool IsInteractionKickerEnabledOverride { get; set; }
	
	/// <summary>
	/// Found in the parents in Start and used by Spawn to convert world positions into the label
	/// parent's local UI position.
	/// </summary>
	private GameplayScreen gameplayScreen;
	
	[SerializeField] private Transform damageLabelPrefab;
	[SerializeField] private Transform infoLabelPrefab;
	[SerializeField] private Transform missLabelPrefab;
	[SerializeField] private Transform energyLabelPrefab;
	[SerializeField] private Transform specialLabelPrefab;
	[SerializeField] private Transform specialParticlePrefab;
	[SerializeField] private Transform energyParticlePrefab;
	[SerializeField] private Transform interactResultLabelPrefab_OK;
	[SerializeField] private Transform interactResultLabelPrefab_LATE;
	[SerializeField] private Transform interactResultLabelPrefab_GOOD;
	[SerializeField] private Transform interactResultLabelPrefab_PERFECT;

	[SerializeField] private Transform loot_softCurrencyPrefab;
	[SerializeField] private Transform loot_hardCurrencyPrefab;
	[SerializeField] private Transform loot_staminaCurrencyPrefab;

	[SerializeField] private Transform parentTransform;
	
	/// <summary>
	/// Damage colors are chosen by damage type in AddDamageLabel; missLabelColor is used there for
	/// any amount of zero or less.
	/// </summary>
	[SerializeField] private Color physicalDamageLabelColor = new Color32(255, 81, 81, 255);
	[SerializeField] private Color magicalDamageLabelColor = new Color32(255, 81, 81, 255);
	[SerializeField] private Color trueDamageLabelColor = new Color32(255, 81, 81, 255);
	[SerializeField] private Color missLabelColor = new Color32(100, 100, 100, 255);
	[SerializeField] private Color healthLabelColor = new Color32(81, 255, 81, 255);
	[SerializeField] private Color specialPointsLabelColor = new Color32(255, 255, 255, 255);
	[SerializeField] private Color energyPointsLabelColor = new Color32(255, 255, 255, 255);

	[SerializeField] private Color infoLabelColor = Color.white;
	/// <summary>
	/// These info colors are read only through the static GetKickerColor lookup.
	/// </summary>
	[SerializeField] private Color info_posEffectsColor = new Color32(0, 255, 0, 255);
	[SerializeField] private Color info_negEffectsColor = new Color32(255, 0, 0, 255);
	[SerializeField] private Color info_specialPosEffectsColor = new Color32(0, 0, 255, 255);
	[SerializeField] private Color info_specialNegEffectsColor = new Color32(100, 100, 100, 255);
	[SerializeField] private Color info_criticalHitsColor = new Color32(255, 234, 4, 255);
	
	/// <summary>
	/// Damage font sizes step away from damageSizeMid in units of this value; see
	/// GetDamageMagnitudeKickerSize.
	/// </summary>
	[SerializeField] public int damageSizeStep = 5;
	private int damageSizeMid = 40;
	/// <summary>
	/// These sizes are defaults that Start replaces with the font size of the matching prefab's
	/// UILabel when that prefab is assigned.
	/// </summary>
	private int missSize = 35;
	private int energySize = 35;
	private int specialSize = 35;
	private int infoSize = 35;
	private int interactionResultSize = 35;
	private int lootSize = 35;
	/// <summary>
	/// Seconds passed to the magnet components, which remove an attached particle system after this
	/// time.
	/// </summary>
	private float magnetParticleDuration = 5.0f;
	
	private SpawnPool spawnPool;
	/// <summary>
	/// Caches each pooled instance's tweeners by Transform. Pooled instances come back with the
	/// same Transform, so after the first spawn of an instance the GetComponents call is skipped.
	/// </summary>
	private Dictionary<Transform, UITweener[]> instanceTweeners = new Dictionary<Transform, UITweener[]>();
	private EventDelegate.Callback tweenEndCallback; // cached for GC reasons (and performance)
	
	/// <summary>
	/// Pending damage, miss and heal labels per agent. An agent has a list here exactly while it
	/// has a matching entry in textKickerTimer; both are added in AddDamageLabel and removed
	/// together in Update.
	/// </summary>
	public Dictionary<VisualPlayerAgent, List<DamageLabelQueueItem>> textKickerQueue = new Dictionary<VisualPlayerAgent, List<DamageLabelQueueItem>>();
	private List<TextKickerTimerEntry> textKickerTimer = new List<TextKickerTimerEntry>();
	/// <summary>
	/// Update copies the timer list into this buffer before iterating, so it can remove entries
	/// from textKickerTimer during the loop.
	/// </summary>
	private List<TextKickerTimerEntry> buffer; // cached for GC reasons

	public float kickerRiseAmount = 80f;
	public float kickerTweenHorizontalOffset = 20f;
	/// <summary>
	/// The unsigned offset captured in Start. kickerTweenHorizontalOffset itself is overwritten
	/// each spawn with +stored, -stored or 0.
	/// </summary>
	private float storedKickerTweenHorizontalOffset;
	private int kickerPositionToggle = 0;
	
	private void Start()
	{
		IsInteractionKickerEnabledOverride = true;
		gameplayScreen = GetComponentInParent<GameplayScreen>();
		spawnPool = GetComponent<SpawnPool>();
		tweenEndCallback = new EventDelegate.Callback(OnTweenEnd);
		// The buffer is created here, so Update depends on Start having run.
		buffer = new List<TextKickerTimerEntry>(32);
		storedKickerTweenHorizontalOffset = kickerTweenHorizontalOffset;
		
		// grab the font sizes off the kicker label prefabs 
		if(missLabelPrefab != null){
			missSize = missLabelPrefab.GetComponent<UILabel>().fontSize;
		}
		if(energyLabelPrefab != null){
			energySize = energyLabelPrefab.GetComponent<UILabel>().fontSize;
		}
		if(specialLabelPrefab != null){
			specialSize = specialLabelPrefab.GetComponent<UILabel>().fontSize;
		}
		if(infoLabelPrefab != null){
			infoSize = infoLabelPrefab.GetComponent<UILabel>().fontSize;
		}
		// All three interaction result prefabs derive their font size from the GOOD prefab;
		// SpawnInteractionResultLabel then subtracts a per-result amount.
		if(interactResultLabelPrefab_GOOD != null){ // currently only getting the size of the GOOD kicker label
			interactionResultSize = interactResultLabelPrefab_GOOD.GetComponent<UILabel>().fontSize; 
		}
		if(loot_softCurrencyPrefab != null){
			lootSize = loot_softCurrencyPrefab.GetComponent<UILabel>().fontSize; 
		}
	}
	
	public void DespawnAll()
	{
		spawnPool.DespawnAll();
	}
	
	/// <summary>
	/// Each frame, every agent's timer counts down by UI delta time. When it reaches zero and
	/// labels are waiting, one label is spawned and the timer is reloaded, so queued hits appear
	/// one after another instead of stacked.
	/// </summary>
	private void Update()
	{
		// process all the text kicker queue
		for(int i = 0; i < textKickerTimer.Count; ++i) {
			buffer.Add(textKickerTimer[i]);
		}
		for(int i = 0; i < buffer.Count; ++i) {
			// TextKickerTimerEntry is a class, so decrementing entry.time here changes the same
			// object held in textKickerTimer. The countdown carries over between frames.
			var entry = buffer[i];
			var vpa = entry.visualPlayerAgent;
			if(entry.time > 0f) {
				entry.time -= GARLETOR.TimeKeeper.UI.deltaTime;
			}

			List<DamageLabelQueueItem> labelList;
			// New entries start at 0, so an agent's first queued label appears on the next Update.
			if(entry.time <= 0f &&
			   textKickerQueue.TryGetValue(vpa, out labelList) &&
			   labelList.Count > 0)
			{
				if(!vpa.GetSimObject().isAlive) {
					// die quickly
					entry.time = Mathf.Clamp(1.0f / labelList.Count + entry.time, 0f, 0.1f);
				} else {
					// space the labels a little better
					entry.time = Mathf.Clamp(1.0f / labelList.Count + entry.time, 0f, 0.25f);
				}
				Vector3 worldPos = vpa.transform.position + new Vector3(0f, 1f, 0f);
				worldPos = ApplyRandomOffset(worldPos);

				// The first item decides the label: an amount of zero or less gives a miss (or
				// fear) label, a non-heal gives a damage label, and anything else gives a heal
				// label.
				if(labelList[0].damageAmount <= 0) {
					// miss
					SpawnMissLabel(worldPos, this.missLabelColor, labelList[0]);
				} else if(!labelList[0].isHeal == true) {
					// regular damage
					SpawnDamageLabel(worldPos, labelList[0]);
				} else {
					// heal
					SpawnHealLabel(worldPos, labelList[0]);
				}
				// For fear, one label stands for every queued fear item of that agent, so all of
				// them are dropped at once.
				if(labelList[0].damageMagnitude == constants.SpellDamageMagnitudes.eDmgMag_Fear) {
					// Fear in multiple chunks, so add them all at once
					labelList.RemoveAll(x => x.damageMagnitude == constants.SpellDamageMagnitudes.eDmgMag_Fear);
				} else {
					labelList.RemoveAt(0);
				}
				// Once the list is empty, the agent's queue and timer are removed together. A
				// later AddDamageLabel then creates both again with the timer at 0.
				if(labelList.Count == 0) {
					textKickerQueue.Remove(vpa);
					textKickerTimer.Remove(entry);
				}
			}
		}
		buffer.Clear();
	}
	
	// spawn a kicker prefab with (UI) position adjusted by a world position
	public Transform Spawn(Transform prefab, Vector3 worldPos, float riseAmount, string text, Color? textColor = null, int? fontSize = null, 
		bool bApplyGradient = false, string prefix = "", string suffix = "", KickerType kickerType = KickerType.None, GameObject magnet = null)
	{
		// Prefab pools are created on first use, so any prefab can be passed without being set up
		// in the SpawnPool first.
		if(spawnPool.GetPrefabPool(prefab) == null){
			spawnPool.CreatePrefabPool(new PrefabPool(prefab));
		}
		
		Transform newKicker = spawnPool.Spawn(prefab, parentTransform);
		newKicker.localPosition = gameplayScreen.WorldToUIPosition(worldPos);
		newKicker.localScale = Vector3.one;
		newKicker.localRotation = Quaternion.identity;

		// Only energy and special point kickers get a companion particle, and only when an active
		// magnet is supplied. The particle starts at the label's UI position and is registered
		// with both magnet components, but only if both are present.
		if(magnet != null && magnet.gameObject.activeSelf){
			
			Transform spawnedChild = null;
			switch(kickerType){
				case KickerType.EnergyPoints:
					spawnedChild = spawnPool.Spawn(energyParticlePrefab, parentTransform);
					break;
				case KickerType.SpecialPoints:
					spawnedChild = spawnPool.Spawn(specialParticlePrefab, parentTransform);
					break;
			}

			if(spawnedChild != null){
				spawnedChild.localPosition = newKicker.localPosition;
				spawnedChild.localScale = Vector3.one;
				spawnedChild.localRotation = Quaternion.identity;

				// allow this particle to be spawned friendly
				spawnedChild.gameObject.SetActive(true);
			}
			
			// Add particle to magnet
			BlackcombParticleMagnet forceController = magnet.GetComponent<BlackcombParticleMagnet>();
			BlackcombKillParticlesWhenRadiusEntered killController = magnet.GetComponent<BlackcombKillParticlesWhenRadiusEntered>();
			if(spawnedChild != null && forceController != null && killController != null) {
				forceController.AddAutoRemovedParticle(spawnedChild.gameObject.GetComponent<ParticleSystem>(), magnetParticleDuration);
				killController.AddAutoRemovedParticle(spawnedChild.gameObject.GetComponent<ParticleSystem>(), magnetParticleDuration);
			}
		}
			
		TweenPosition tweenPos = newKicker.GetComponent<TweenPosition>();
		if(tweenPos != null){
			// The position tween is rebuilt on each spawn: from the spawn point, to a point
			// riseAmount higher and shifted by the current horizontal offset set by
			// UpdateHorizontalTweenToggle.
			tweenPos.from = newKicker.localPosition;
			tweenPos.to = tweenPos.from + new Vector3(kickerTweenHorizontalOffset, riseAmount);
		}

		// Lots of other kickers use texts other than damage and we don't want to disturb those
		UILabel kickerLabel = null;
		UILabel mainLabel = null;
		// Damage labels carry a BlackCountingLabel, which gets the prefix and suffix itself. Text
		// goes to its targetLabel, while color and size go to the counter's own UILabel. Other
		// prefabs get the prefix and suffix joined into the text of their first child UILabel.
		if (prefab == damageLabelPrefab) {
			BlackCountingLabel counter = newKicker.GetComponentInChildren<BlackCountingLabel>();
			if(counter != null) {
				counter.SetCountLabelPrefixSuffix(prefix, suffix);
				kickerLabel = counter.GetComponent<UILabel>();
				mainLabel = counter.targetLabel;
			}
		} else {
			kickerLabel = mainLabel = newKicker.GetComponentInChildren<UILabel>();
			text = prefix + text + suffix;
		}

		if(kickerLabel != null){
			mainLabel.text = text;
			// Without a color, the prefab's own color and gradient settings are kept. With a
			// gradient, the label is tinted white and blends from white at the top to the
			// requested color at the bottom.
			if(textColor != null){
				kickerLabel.color = (Color)textColor;

				if (bApplyGradient)
				{
					kickerLabel.gradientTop = Color.white;
					kickerLabel.gradientBottom = (Color)textColor;
					kickerLabel.applyGradient =true;
					kickerLabel.color = Color.white;
				}
				else
				{
					kickerLabel.applyGradient =false;
				}
			}
			if(fontSize != null){
				kickerLabel.fontSize = (int)fontSize;
			}
		}
		
		// get tweeners from instance dictionary or from GetComponents
		UITweener[] tweeners;
		if (!instanceTweeners.TryGetValue(newKicker, out tweeners)) {
			tweeners = newKicker.GetComponents<UITweener>(); // this call quite heavy when repeated many times a frame
			instanceTweeners[newKicker] = tweeners;
		}
		
		// Play all the tweens, and add a callback to return the object back to the spawnpool when the longest one finishes
		UITweener maxDurationTween = null;
		float maxDuration = -1f;
		for(int i = 0; i < tweeners.Length; i++){
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
			if(maxDuration < tweeners[i].delay + tweeners[i].duration){
				maxDuration = tweeners[i].delay + tweeners[i].duration;
				maxDurationTween = tweeners[i];
			}
		}
		newKicker.GetComponent<UIWidget>().depth = 80;
		// Added as a one-shot callback, so reusing the instance does not stack callbacks on the
		// same tweener.
		EventDelegate.Add(maxDurationTween.onFinished, tweenEndCallback, true);
		return newKicker;
	}
	
	/// <summary>
	/// Convenience overloads that pass no font size, which keeps the prefab's size, and no
	/// gradient.
	/// </summary>
	public Transform Spawn(Transform prefab, Vector3 worldPos, float riseAmount, string text, Color textColor)
	{
		return Spawn(prefab, worldPos, riseAmount, text, textColor, null);
	}
	
	public Transform Spawn(Transform prefab, Vector3 worldPos, float riseAmount, string text)
	{
		return Spawn(prefab, worldPos, riseAmount, text, null, null);
	}
	
	/// <summary>
	/// The font size comes from the damage magnitude, and the absolute amount is shown. A crit adds
	/// the localized crit word plus "!" as the counter's prefix. Each call flips the horizontal
	/// drift direction.
	/// </summary>
	public Transform SpawnDamageLabel(Vector3 worldPos, DamageLabelQueueItem dmgLabelItem)
	{
		int kickerFontSize = GetDamageMagnitudeKickerSize(dmgLabelItem.damageMagnitude);

		string damageAmount = Mathf.Abs(dmgLabelItem.damageAmount).ToString();
		string critText = dmgLabelItem.isCrit ? GetLocalizedKickerString("kicker.crit") + "!" : string.Empty;

		UpdateHorizontalTweenToggle();

		return Spawn(damageLabelPrefab, worldPos, GetRandomKickerRiseValue(kickerRiseAmount), damageAmount, dmgLabelItem.labelColor, kickerFontSize, true, critText);
	}
	
	/// <summary>
	/// The given position receives another random offset here before spawning.
	/// </summary>
	public Transform SpawnHealLabel(Vector3 worldPos, DamageLabelQueueItem dmgLabelItem)
	{
		Vector3 randomWorldPos = ApplyRandomOffset(worldPos);
		int kickerFontSize = GetDamageMagnitudeKickerSize(dmgLabelItem.damageMagnitude);
		
		UpdateHorizontalTweenToggle();
		
		return Spawn(damageLabelPrefab, randomWorldPos, GetRandomKickerRiseValue(kickerRiseAmount), Mathf.Abs(dmgLabelItem.damageAmount).ToString(), healthLabelColor, kickerFontSize, true);
	}
	
	/// <summary>
	/// Uses the localized miss text, or the fear text for fear items. It rises a fixed 50 with no
	/// horizontal drift, so misses go straight up.
	/// </summary>
	public Transform SpawnMissLabel(Vector3 worldPos, Color labelColor, DamageLabelQueueItem dmgLabelItem){
		
		string missKickerText = TalviNia.LocManager.Instance.GetLocString("kicker.miss");
		if(dmgLabelItem.damageMagnitude == constants.SpellDamageMagnitudes.eDmgMag_Fear){
			missKickerText = GetLocalizedKickerString("kicker.fear");
		}

		int kickerFontSize = missSize;

		UpdateHorizontalTweenToggle(false);

		return Spawn(missLabelPrefab, worldPos, 50f, missKickerText, labelColor, kickerFontSize, true);
	}
	
	/// <summary>
	/// Adds a random offset and the alternating drift, and rises a random amount based on
	/// kickerRiseAmount. It never applies a gradient, and it passes the kicker type and magnet
	/// through so Spawn can attach a particle.
	/// </summary>
	public Transform SpawnInfoLabel(Vector3 worldPos, string text, Color color, Transform kickerPrefab, int fontSize, KickerType kickerType, GameObject magnet)
	{
		bool applyColorGradient = false;
		
		Vector3 randomWorldPos = ApplyRandomOffset(worldPos);
		
		UpdateHorizontalTweenToggle();

		return Spawn(kickerPrefab, randomWorldPos, GetRandomKickerRiseValue(kickerRiseAmount), text, color, fontSize, applyColorGradient, string.Empty, string.Empty, kickerType, magnet);
	}
	
	/// <summary>
	/// Loot labels use the exact position without a random offset, the full kickerRiseAmount, and
	/// the loot font size. The horizontal offset is whatever the last toggle left.
	/// </summary>
	public Transform SpawnLootLabel(Vector3 worldPos, string text, Color color, Transform kickerPrefab)
	{
		bool applyColorGradient = false;
		
		Vector3 randomWorldPos = worldPos;
		return Spawn(kickerPrefab, randomWorldPos, kickerRiseAmount, text, color, lootSize, applyColorGradient);
	}
	
	/// <summary>
	/// UITweener.current is the tweener whose onFinished is firing. Spawn only registers this on
	/// tweeners found on the kicker itself, so the transform returned is the kicker instance.
	/// </summary>
	private void OnTweenEnd()
	{
		// Return to the spawn pool
		spawnPool.Despawn(UITweener.current.transform);
	}
	
	public void SpawnInteractionResultLabel(VisualPlayerAgent agent, Lornetro.InteractionResultType result, bool playAudio = true)
	{
		if(IsInteractionKickerEnabledOverride == false){
			return;
		}
		
		// PERFECT is the default, keeping the prefab and full size. OK and LATE are 5 smaller, and
		// GOOD is 2 smaller.
		Transform prefabToSpawn = interactResultLabelPrefab_PERFECT;
		int interactionFontSize = interactionResultSize;

		string interactionIconLoc = string.Empty;
		string interactionLoc = string.Empty;
		
		switch(result) 
		{
			case Lornetro.InteractionResultType.OK:
				prefabToSpawn = interactResultLabelPrefab_OK;
				interactionFontSize = interactionResultSize - 5;
				interactionIconLoc = "kicker.interactionresult.ok";
				interactionLoc = "interactionresult.ok";
				break;
			case Lornetro.InteractionResultType.LATE:
				prefabToSpawn = interactResultLabelPrefab_LATE;
				interactionFontSize = interactionResultSize - 5;
				interactionIconLoc = "kicker.interactionresult.late";
				interactionLoc = "interactionresult.late";
				break;
			case Lornetro.InteractionResultType.GOOD:
				prefabToSpawn = interactResultLabelPrefab_GOOD;
				interactionFontSize = interactionResultSize - 2;
				interactionIconLoc = "kicker.interactionresult.good";
				interactionLoc = "interactionresult.good";
				break;
			case Lornetro.InteractionResultType.PERFECT:
				interactionIconLoc = "kicker.interactionresult.perfect";
				interactionLoc = "interactionresult.perfect";
				break;
		}
			
		// The kicker key's localized string is used when it exists. Otherwise the plain key string
		// in interactionLoc is shown as is, and for results outside these four cases that is
		// empty.
		if(TalviNia.LocManager.Instance.HasLocString(interactionIconLoc)){
			interactionLoc = TalviNia.LocManager.Instance.GetLocString(interactionIconLoc);
		}
		
		UpdateHorizontalTweenToggle(false);

		// A null agent is logged, and the label then spawns at the world origin.
		Vector3 worldPos = Vector3.zero;
		if(agent != null){
			worldPos = new Vector3(agent.transform.position.x, agent.transform.position.y + 0.25f, agent.transform.position.z);
		}else{
			GARLETORDebug.LogError("spawning interaction result label failed. agent was null!");
		}

		TweenPosition tweenPos = prefabToSpawn.GetComponent<TweenPosition>();
		Transform spawnedKicker = null;
		// The rise is the prefab tween's own target y, so the prefab decides how far the label
		// climbs.
		if(tweenPos != null){
			spawnedKicker = Spawn(prefabToSpawn, worldPos, tweenPos.to.y, interactionLoc, null, interactionFontSize);
		}else{
			// no position tween, spawn without rise
			spawnedKicker = Spawn(prefabToSpawn, worldPos,0, interactionLoc, null, interactionFontSize);
		}
		
		if(playAudio == true && spawnedKicker != null){
			
			PlayAudioSource audioSrc = spawnedKicker.GetComponent<PlayAudioSource>();
			if(audioSrc != null){
				audioSrc.TriggerAudio();
			}			
		}
	}

	// type of damage, text, color, small/large TextSize
	public void AddDamageLabel(VisualPlayerAgent agent, string dmgType, string dmgMag, int dmgAmount, bool isCrit)
	{
		bool bPreventIfFeigning = false;
		
		Color labelColor = Color.red; // this is an error spawn color. If we're seeing this, there's a bug
		
		// Any amount of zero or less uses the miss color, and Update shows it as a miss label.
		if(dmgAmount > 0){
			
			switch (dmgType) {
			case constants.DamageActionType.Physical:
				labelColor = physicalDamageLabelColor;
				break;
			case constants.DamageActionType.Magical:
				labelColor = magicalDamageLabelColor;
				break;
			case constants.DamageActionType.True:
				labelColor = trueDamageLabelColor;
				break;
			default:
				bPreventIfFeigning = true;
				break;
			}
		} else {
			labelColor = missLabelColor;
		}
		
		if(agent != null){
			if(!bPreventIfFeigning || !agent.isFeigningDeath)
			{
				if(dmgMag != constants.SpellActionType.eDrainSoul)
				{
					
					List<DamageLabelQueueItem> labelList;
					if (textKickerQueue.TryGetValue(agent, out labelList))
					{
						DamageLabelQueueItem queueItem = new DamageLabelQueueItem(dmgAmount, dmgMag, labelColor, bPreventIfFeigning, isCrit);
						labelList.Add(queueItem);
					}
					else
					{
						labelList = new List<DamageLabelQueueItem>();
						DamageLabelQueueItem queueItem = new DamageLabelQueueItem(dmgAmount, dmgMag, labelColor, bPreventIfFeigning, isCrit);
						labelList.Add(queueItem);
						textKickerQueue.Add(agent, labelList);
						// add a timer entry as well
						textKickerTimer.Add(new TextKickerTimerEntry(agent, 0f));
					}
				}
			}
		}
	}

	/// <summary>
	/// Energy and special kinds replace the color, prefab, text and size, with "+" added to values
	/// of zero or more. Info uses infoLabelColor, and Custom keeps the caller's color. Any other
	/// kind falls through with the info prefab, empty text and info size.
	/// </summary>
	public void AddInfoLabel(VisualPlayerAgent agent, KickerType kt, int amount, string infoKickerString = "", Color infoColor = new Color(), GameObject magnet = null)
	{		
		Transform prefabToSpawn = infoLabelPrefab;
		string text = string.Empty;
		int infoFontSize = infoSize;
	
		switch(kt){
			case KickerType.EnergyPoints:
				
				infoColor = energyPointsLabelColor;
				prefabToSpawn = energyLabelPrefab;
				text = amount < 0 ? amount.ToString() : "+" + amount.ToString();
				infoFontSize = energySize;
				break;
			case KickerType.SpecialPoints:
				
				// special points are given in game value (eg 0, 10, 20, 30, 40 ...)
				// but the kicker displays tenths, eg amount=50, displayed value = 5
				amount /= 10;
				
				infoColor = specialPointsLabelColor;
				prefabToSpawn = specialLabelPrefab;
				text = amount < 0 ? amount.ToString() : "+" + amount.ToString();
				infoFontSize = specialSize;
				break;
			case KickerType.Info:
				
				infoColor = infoLabelColor;
				text = infoKickerString;
				break;
			case KickerType.Custom:
				text = infoKickerString;
				break;
		}
		
		// add a random pixel offset
		Vector3 worldPos = ApplyRandomOffset(new Vector3(agent.transform.position.x, agent.transform.position.y + 1.0f, agent.transform.position.z));

		// spawn the kicker
		SpawnInfoLabel(worldPos, text, infoColor, prefabToSpawn, infoFontSize, kt, magnet);
	}

	/// <summary>
	/// Unknown loot categories fall back to the info prefab. The amount is shown as plain integer
	/// text in white.
	/// </summary>
	public void AddLootLabel(Transform worldPos, VisualManager.LootCategory lootCategory, int amount){
		
		Transform prefabToSpawn = infoLabelPrefab;

		switch(lootCategory){
			case VisualManager.LootCategory.SoftCurrency:
				prefabToSpawn = loot_softCurrencyPrefab;
				break;
			case VisualManager.LootCategory.HardCurrency:
				prefabToSpawn = loot_hardCurrencyPrefab;
				break;
			case VisualManager.LootCategory.Stamina:
				prefabToSpawn = loot_staminaCurrencyPrefab;
				break;
		}
		
		Vector3 spawnPosition = new Vector3(worldPos.position.x, worldPos.position.y, worldPos.position.z);
			
		// spawn the kicker
		SpawnLootLabel(spawnPosition, String.Format("{0}",amount), Color.white, prefabToSpawn);

	}
	
	// maps the kicker size based off the SpellDamageMagnitude value
	private int GetDamageMagnitudeKickerSize(string dm){
		switch (dm){
		case constants.SpellDamageMagnitudes.eDmgMag_Small:
			return damageSizeMid - (damageSizeStep * 2);
		case constants.SpellDamageMagnitudes.eDmgMag_MediumS:
			return damageSizeMid - damageSizeStep;
		case constants.SpellDamageMagnitudes.eDmgMag_Medium:
			return damageSizeMid;
		case constants.SpellDamageMagnitudes.eDmgMag_MediumL:
			return damageSizeMid + damageSizeStep;
		case constants.SpellDamageMagnitudes.eDmgMag_Large:
			return damageSizeMid + (damageSizeStep * 2);
		default:
			return 0;
		} 
	}
	
	private Vector3 ApplyRandomOffset(Vector3 pos){
		// The offset is random within a 0.33 unit radius in the x/y plane; z stays the same.
		Vector2 randomOff = UnityEngine.Random.insideUnitCircle * 0.33f; // 256 world space pixels (average avatar width) equates to 0.333333 Unity units
		Vector3 randomWorldPos = new Vector3(pos.x + randomOff.x, pos.y + randomOff.y + 0.05f, pos.z); // adding 0.05f to y, because most tweens rise, from this position
		return randomWorldPos;
	}

	private float GetRandomKickerRiseValue(float riseAmount)
	{
		// Picks a rise between half and all of the given amount, for example 40 to 80 for 80. A
		// zero argument uses kickerRiseAmount instead.
		return riseAmount != 0f ? UnityEngine.Random.Range(riseAmount / 2, riseAmount) : UnityEngine.Random.Range(kickerRiseAmount / 2, kickerRiseAmount);
	}
	
	/// <summary>
	/// Each shifting call alternates the sign of the stored offset, so with 20 it gives -20, +20,
	/// -20 and so on. A non-shifting call sets 0 and leaves the toggle unchanged, so the
	/// alternation resumes where it was.
	/// </summary>
	private void UpdateHorizontalTweenToggle(bool bShiftHorizontal = true)
	{
		if (bShiftHorizontal)
		{
			if (kickerPositionToggle == 0)
			{	
				kickerTweenHorizontalOffset = -storedKickerTweenHorizontalOffset;
				kickerPositionToggle = 1;
			}
			else
			{
				kickerTweenHorizontalOffset = storedKickerTweenHorizontalOffset;
				kickerPositionToggle = 0;
			}
		}
		else
		{
			kickerTweenHorizontalOffset = 0.0f;
		}
	}
	
	// gets an item color of: Critical, Beneficial, Beneficial Special, Detrimental, Detrimental Special
	public static Color GetKickerColor(TextKickers kickerManager, string colorEnum)
	{
		Color returnColor = Color.white;
		
		if(kickerManager == null){
			return returnColor;
		}
		
		switch (colorEnum){
			case "critical":
				returnColor = kickerManager.info_criticalHitsColor;
				break;
			case "beneficial":
				returnColor = kickerManager.info_posEffectsColor;
				break;
			case "detrimental":
				returnColor = kickerManager.info_negEffectsColor;
				break;
			case "beneficial_special":
				returnColor = kickerManager.info_specialPosEffectsColor;
				break;
			case "detrimental_special":
				returnColor = kickerManager.info_specialNegEffectsColor;
				break;
		}
		  
		return returnColor;
	}
	
	// if there's text to localize, localize it. otherwise the calling function will display whatever is entered into the parameter
	public static string GetLocalizedKickerString(string kickerMessage)
	{
		// Null or empty input returns null rather than an empty string.
		if(!string.IsNullOrEmpty(kickerMessage)){
			kickerMessage = TalviNia.LocManager.Instance.GetLocString(kickerMessage);
			return kickerMessage;
		}
		return null;
	}
	
	/// <summary>
	/// A reference type, so Update's buffer and textKickerTimer share the same objects, and
	/// Remove(entry) finds the entry by reference.
	/// </summary>
	private class TextKickerTimerEntry
	{
		public VisualPlayerAgent visualPlayerAgent;
		public float time;
		
		public TextKickerTimerEntry(VisualPlayerAgent vpa, float atime)
		{
			visualPlayerAgent = vpa;
			time = atime;
		}
	}
}

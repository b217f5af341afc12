/*
 * Draws one horizontal input bar for an interaction: OK, good and perfect bands placed from
 * percent thresholds, a fill texture that grows with the score, an optional direction arrow, and
 * cloned markers for single inputs. Every position is a percent of Width scaled to pixels, so
 * Width must be set before any Setup, SetScore or SetMark call. The Setup methods differ only in
 * which of these parts they show or hide.
 */
using UnityEngine;
using System;

public class InteractionVisualInputBlock : MonoBehaviour {
	public GameObject OKGO;
	public GameObject goodGO;
	public GameObject perfectGO;

	public GameObject scoreGO;
	public GameObject directionGO;
	public GameObject markerGO;
	public UILabel timeMarkLabel;

	private UITexture tex;

	/// <summary>
	/// Resets the score fill to zero width at the block origin and hides the marker template and
	/// the time label, so only clones made by SetMark and a later SetTimeMark ever appear.
	/// </summary>
	private void Start() {
		tex = scoreGO.GetComponent<UITexture>();
		tex.width = 0;
		scoreGO.transform.localPosition = Vector3.zero;
		markerGO.SetActive(false);
		timeMarkLabel.gameObject.SetActive(false);
	}

	public void SetupRapidTapPowerup(InteractionScoreTierTap scoreTier) {
		PlaceScoreTiers(scoreTier);
		scoreGO.SetActive(true);
		directionGO.SetActive(false);
	}

	public void SetupSwipeRapidDirectional(InteractionScoreTierTap scoreTier, float direction) {
		PlaceScoreTiers(scoreTier);
		PlaceDirection(direction);
		scoreGO.SetActive(true);
	}

	public void SetupRapidTapSuccessive() {
		scoreGO.SetActive(false);
		OKGO.SetActive(false);
		goodGO.SetActive(false);
		perfectGO.SetActive(false);
		directionGO.SetActive(false);
	}

	public void SetupSwipeRapidSuccessive(float direction) {
		PlaceDirection(direction);
		OKGO.SetActive(false);
		goodGO.SetActive(false);
		perfectGO.SetActive(false);
	}

	public void SetupTapSingle(InteractionScoreTierTap scoreTier) {
		PlaceScoreTiers(scoreTier);
		scoreGO.SetActive(false);
		directionGO.SetActive(false);
	}

	/// <summary>
	/// The three bands tile the bar: with good 60, perfect 90 and Width 200, OK spans x 0 to 120,
	/// good 120 to 180 and perfect 180 to 200.
	/// </summary>
	private void PlaceScoreTiers(InteractionScoreTierTap scoreTier) {
		PlaceScoreTier(OKGO, 0f, scoreTier.good);
		PlaceScoreTier(goodGO, scoreTier.good, scoreTier.perfect);
		PlaceScoreTier(perfectGO, scoreTier.perfect, 100f);
	}

	/// <summary>
	/// A direction of -1 hides the arrow; any other value moves the arrow to the bar centre, and
	/// Rotate adds that many degrees about z to its current rotation.
	/// </summary>
	private void PlaceDirection(float direction) {
		if(direction == -1f) {
			directionGO.SetActive(false);
			return;
		}

		Vector3 pos = directionGO.transform.localPosition;
		pos.x = Width/ 2f;
		directionGO.transform.localPosition = pos;

		directionGO.transform.Rotate(0f, 0f, direction);
	}

	private void PlaceScoreTier(GameObject tier, float start, float end) {
		// Convert from percent to masked width
		start = (start * Width)/ 100f;
		end = (end * Width)/ 100f;

		Vector3 pos = new Vector3(start, 0f, 0f);
		tier.transform.localPosition = pos;
		UITexture tex = tier.GetComponent<UITexture>();
		tex.width = (int)(end - start);
	}

	/// <summary>
	/// The fill width is truncated to int, so score 33.3 with Width 200 gives 66.
	/// </summary>
	public void SetScore(float score) {
		tex.width = (int)((score * Width) / 100f);
	}

	/// <summary>
	/// Each call adds a new marker clone under this block at score percent of Width, tilted by
	/// angle degrees; nothing happens when markerGO is null.
	/// </summary>
	public void SetMark(float score, float angle=0f) {
		if(markerGO == null) return;
		
		GameObject go = GameObject.Instantiate(markerGO);
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3((score * Width) / 100f, 0f, 0f);
		go.transform.localEulerAngles = new Vector3(0, 0, angle);
		go.SetActive(true);
	}

	/// <summary>
	/// The localized text is a format string whose {0} receives time.
	/// </summary>
	public void SetTimeMark(float time) {
		timeMarkLabel.gameObject.SetActive(true);
		timeMarkLabel.text = string.Format(LocaManager.GetText("tempting_mark_label"), time);
	}

	#region Properties
	public float Width { get; set; }
	#endregion
}

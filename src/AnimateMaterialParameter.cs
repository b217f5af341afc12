using System;
using UnityEngine;

// Class: AnimateMaterialParameter
//
// Marks the time-shift effect's renderer, whose camera is its parent's.
// Each time it is enabled it plays a float parameter of its renderer's material
// from one value to another over a duration, then disables itself and raises
// onFinishEvent.
//
public class AnimateMaterialParameter : MonoBehaviour
{
	public string parameterName = "_Cutoff";
	public float fromValue = 0f;
	public float toValue = 1f;
	public float duration = 1f;

	public event Action onFinishEvent;

	private Material material;
	private float elapsed;

	public Material currentMaterial
	{
		get
		{
			if (material == null)
			{
				Renderer rend = GetComponent<Renderer>();
				if (rend != null)
				{
					material = rend.material;
				}
			}
			return material;
		}
	}

	void OnEnable()
	{
		elapsed = 0f;
		SetValue(fromValue);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		SetValue(Mathf.Lerp(fromValue, toValue, t));

		if (t >= 1f)
		{
			enabled = false;
			if (onFinishEvent != null)
			{
				onFinishEvent();
			}
		}
	}

	private void SetValue(float value)
	{
		if (currentMaterial != null)
		{
			currentMaterial.SetFloat(parameterName, value);
		}
	}
}

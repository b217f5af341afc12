using UnityEngine;

/// <summary>
/// Frame statistics of a match for QA: from Initialize on, counts the frames and keeps the slowest one; logs them
/// when it goes away.
/// </summary>
public class GameQAStats : Singleton<GameQAStats>
{
	int _frames;
	float _time;
	float _slowestFrame;

	public static new void ResetStaticVariables()
	{
		Singleton<GameQAStats>.SingletonResetStaticVariables();
	}

	public void Initialize()
	{
		_frames = 0;
		_time = 0f;
		_slowestFrame = 0f;
	}

	private void Update()
	{
		float deltaTime = Time.unscaledDeltaTime;
		++_frames;
		_time += deltaTime;
		if (deltaTime > _slowestFrame)
		{
			_slowestFrame = deltaTime;
		}
	}

	protected override void OnDestroy()
	{
		if (_frames > 0 && _time > 0f)
		{
			Debug.Log("GameQAStats: " + _frames + " frames, average " + (_frames / _time).ToString("F1") + " fps, slowest frame " + (_slowestFrame * 1000f).ToString("F0") + " ms");
		}
		base.OnDestroy();
	}
}

// Stand-in for Unity's UnityEngine.AnimationCurve: keys evaluated as Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
		}

		public Keyframe[] keys
		{
			get { return keyList.ToArray(); }
			set
			{
				keyList.Clear();
				if (value != null)
					keyList.AddRange(value);
				keyList.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			if (keyList.Count == 0)
				return 0f;
			// Times outside the keys always hold the end key's value; Unity does this only under
			// its default wrap mode, while this stub has no wrap modes to loop or ping-pong.
			if (time <= keyList[0].time)
				return keyList[0].value;
			Keyframe last = keyList[keyList.Count - 1];
			if (time >= last.time)
				return last.value;
			for (int i = 0; i < keyList.Count - 1; i++)
			{
				Keyframe a = keyList[i];
				Keyframe b = keyList[i + 1];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt;
				float t2 = t * t;
				float t3 = t2 * t;
				float h00 = 2f * t3 - 3f * t2 + 1f;
				float h10 = t3 - 2f * t2 + t;
				float h01 = -2f * t3 + 3f * t2;
				float h11 = t3 - t2;
				return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}

// Stand-in for Unity's UnityEngine.Animator: keeps the parameters and state set on it; a trigger plays its state (named
// as the trigger, its clip blank) until the frame after, then the layer is back in its own state, which its controller tags.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string stateName = "";
		string triggeredState;
		int triggeredFrame;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed { get; set; } = 1f;

		public AnimatorCullingMode cullingMode { get; set; }

		public bool isInitialized
		{
			get { return runtimeAnimatorController != null; }
		}

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetTrigger(string name) { bools[name] = true; triggeredState = name; triggeredFrame = Time.frameCount; }
		public void ResetTrigger(string name) { bools[name] = false; }

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			this.stateName = StripLayer(stateName);
		}

		static string StripLayer(string name)
		{
			int dot = name.LastIndexOf('.');
			return dot < 0 ? name : name.Substring(dot + 1);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (triggeredState != null && Time.frameCount <= triggeredFrame + 1)
				return new AnimatorStateInfo(triggeredState, speed);
			return new AnimatorStateInfo(stateName, speed, runtimeAnimatorController != null ? runtimeAnimatorController.stateTag : null);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo("", speed);
		}

		/// <summary>
		/// Always false here; Unity reports true while a transition runs.
		/// </summary>
		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		/// <summary>
		/// Does nothing, unlike Unity's Update, which advances the animation by deltaTime.
		/// </summary>
		public void Update(float deltaTime)
		{
		}

		/// <summary>
		/// Always one layer here; Unity counts the controller's layers.
		/// </summary>
		public int layerCount
		{
			get { return 1; }
		}

		public string GetLayerName(int layerIndex)
		{
			return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
		}

		/// <summary>
		/// Lists only the parameters set on this animator, where Unity lists the controller's
		/// parameters whether set or not.
		/// </summary>
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				System.Collections.Generic.List<AnimatorControllerParameter> list = new System.Collections.Generic.List<AnimatorControllerParameter>();
				foreach (string n in floats.Keys)
					list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Float });
				foreach (string n in ints.Keys)
					list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Int });
				foreach (string n in bools.Keys)
					list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Bool });
				return list.ToArray();
			}
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
		}
	}
}

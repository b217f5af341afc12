using UnityEngine;

public class CharacterAnimatorTester : MonoBehaviour {

    public float targetDistance = 7;
    public bool ShowTargets = true;

    void Start() {
        // Check for any character animators and
        // add virtual AI targets for them aim at
        var characters = FindObjectsOfType<CharacterAnimator>();
        foreach (CharacterAnimator item in characters) {
            // Applies to third person controls
            item.StoreDefaultPosition();

            // Setup the visual agent so that it can play animators without having a controller
            var visualPlayerAgent = item.gameObject.AddComponent<VisualPlayerAgent>();
            item.gameObject.AddComponent<AnimBoneCache>();
            StartCoroutine(visualPlayerAgent.Initialize());
            item.OnMoveEvent = visualPlayerAgent.OnMoveHandler;
            item.OnMoveEvent += HookOnMoveHandlers;   // Add to the end of the delegate

            // Create a target object that the character will shoot at
            var target = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            target.transform.position = item.gameObject.transform.position;
            target.transform.rotation = item.gameObject.transform.rotation;
            target.transform.Translate(Vector3.forward * targetDistance);

            // Make the target dynamic so that the character can hit them in animation clips
            var targetVisualPlayerAgent = target.AddComponent<VisualPlayerAgent>();
            visualPlayerAgent.SetTarget(targetVisualPlayerAgent);

            // Show the target only if requested
            target.GetComponent<MeshRenderer>().enabled = ShowTargets;
        }
    }

    void HookOnMoveHandlers(float time) {
        var characters = FindObjectsOfType<CharacterAnimator>();
        foreach (CharacterAnimator item in characters) {
            item.OnMoveEvent = item.GetComponent<VisualPlayerAgent>().OnMoveHandler;
            item.OnMoveEvent += HookOnMoveHandlers;   // Add to the end of the delegate
        }
    }
}

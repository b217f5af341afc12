/*
 * Configure stores the location, the marker definition and the pool, fills and shows the item
 * view, then places the marker at the location plus offset at once. LateUpdate, which runs after
 * every Update, repeats that placement each frame. Reset clears all three and hides the item view,
 * so a reset marker stays where it is until configured again.
 */
using Lornetro;
using PathologicalGames;
using UnityEngine;

// The reward marker over a map location: shows the item the location's quest gives and follows the location.
public class LocationRewardView : MonoBehaviour
{
    [SerializeField]
    private ItemView itemView;

    [SerializeField]
    private Vector3 offset;

    private Transform target;

    public SimLocationRewardMarkerDefinition MarkerDef { get; private set; }

    public SpawnPool Pool { get; private set; }

    public void Configure(ItemViewModel itemViewModel, Transform locationTransform, SimLocationRewardMarkerDefinition markerDef, SpawnPool pool)
    {
        target = locationTransform;
        MarkerDef = markerDef;
        Pool = pool;

        if (itemView != null)
        {
            itemView.gameObject.SetActive(true);
            itemView.Configure(itemViewModel);
        }
        // Placed now so the marker is already over the location before its first LateUpdate.
        FollowTarget();
    }

    public void Reset()
    {
        target = null;
        MarkerDef = null;
        Pool = null;
        if (itemView != null)
        {
            itemView.gameObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        FollowTarget();
    }

    private void FollowTarget()
    {
        if (target != null)
        {
            transform.position = target.position + offset;
        }
    }
}

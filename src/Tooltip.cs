/*
 * Shows a tooltip with a title and text at a world position. Each Configure overload may first set
 * the background pivot or the content label's alignment and width, and each then reaches Show.
 * Show fills the labels, may raise the panel depth, activates the object and moves it to the point
 * plus a local offset. Show also keeps the pool it was given, and Close uses that pool to decide
 * between despawning and hiding.
 */
using PathologicalGames;
using UnityEngine;

// Class: Tooltip
//
// A title and a text shown next to a point of the UI, drawn over the panel it
// is shown from. Closing it gives it back to the pool it came from (if it was
// given one), else hides it.
//
public class Tooltip : MonoBehaviour
{
    [SerializeField]
    protected UILabel titleLabel;
    [SerializeField]
    protected UILabel contentLabel;
    [SerializeField]
    protected UIWidget background;
    [SerializeField]
    protected UIPanel panel;

    /// <summary>
    /// Every Show overwrites this, so a tooltip shown from a pool and then shown again without one
    /// is later hidden, not despawned.
    /// </summary>
    private SpawnPool spawnPool;

    public bool IsVisible
    {
        get { return gameObject.activeInHierarchy; }
    }

    public void Configure(string title, string content, Vector3 position, UIWidget.Pivot pivot, int offsetX, int offsetY, SpawnPool pool = null, int depth = 0)
    {
        if (background != null)
        {
            background.pivot = pivot;
        }
        Show(title, content, position, offsetX, offsetY, pool, depth);
    }

    public void Configure(string title, string content, Vector3 position, int offsetX, int offsetY, SpawnPool pool, int depth = 0)
    {
        Show(title, content, position, offsetX, offsetY, pool, depth);
    }

    /// <summary>
    /// Passes no pool and depth 0, so a tooltip set up this way is hidden on Close and keeps its
    /// panel depth. A width of 0 or less leaves the label's width as it is.
    /// </summary>
    public void Configure(string title, string content, NGUIText.Alignment alignment, Vector3 position, UIWidget.Pivot pivot, int offsetx = 0, int offsety = 0, int width = 0)
    {
        if (contentLabel != null)
        {
            contentLabel.alignment = alignment;
            if (width > 0)
            {
                contentLabel.width = width;
            }
        }
        Configure(title, content, position, pivot, offsetx, offsety, null, 0);
    }

    private void Show(string title, string content, Vector3 position, int offsetX, int offsetY, SpawnPool pool, int depth)
    {
        spawnPool = pool;
        if (titleLabel != null)
        {
            titleLabel.text = title;
        }
        if (contentLabel != null)
        {
            contentLabel.text = content;
        }
        // Depth 0 (the default) leaves the panel alone. Any other depth puts the panel one above
        // it, e.g. 5 gives 6, so the tooltip draws over a panel at that depth.
        if (panel != null && depth > 0)
        {
            panel.depth = depth + 1;
        }
        gameObject.SetActive(true);
        // The position is set in world space and the offset is then added in local space, so
        // offsetX 10 moves it 10 parent-local units right of the point.
        transform.position = position;
        transform.localPosition += new Vector3(offsetX, offsetY, 0f);
    }

    public void Close()
    {
        if (spawnPool != null)
        {
            SpawnPool pool = spawnPool;
            // The field is cleared before Despawn, so a later Close with no new Show goes to the
            // hide branch and does not despawn again.
            spawnPool = null;
            pool.Despawn(transform);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

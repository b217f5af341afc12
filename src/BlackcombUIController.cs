// Class: BlackcombUIController
//
// Scale of the UI root: world units per UI pixel are 1 / UIScale.
//
public static class BlackcombUIController
{
	public static float UIScale
	{
		get
		{
			UIRoot root = UIRoot.list.Count > 0 ? UIRoot.list[0] : null;
			return root != null && root.transform.localScale.x > 0f ? 1f / root.transform.localScale.x : 1f;
		}
	}
}

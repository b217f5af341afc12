// Stand-in for Unity's UnityEngine.Rendering.StencilOp.
namespace UnityEngine.Rendering
{
	public enum StencilOp
	{
		IncrementSaturate = 3,
		Invert = 5,
		IncrementWrap = 6
	}
}

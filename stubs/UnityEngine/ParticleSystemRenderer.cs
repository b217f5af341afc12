// Stand-in for Unity's UnityEngine.ParticleSystemRenderer: a renderer holding its values.
namespace UnityEngine
{
	public sealed class ParticleSystemRenderer : Renderer
	{
		public float maxParticleSize { get; set; } = 0.5f;
	}
}

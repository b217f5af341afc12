// Stand-in for Unity's UnityEngine.ParticleSystemSimulationSpace.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}
}

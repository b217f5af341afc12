/*
 * The two forms a story step takes: dialogue or cut scene.
 */
namespace Lornetro
{
    public enum SimStoryType
    {
        Dialogue,
        CutScene,
    }
}

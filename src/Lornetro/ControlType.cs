/*
 * Three control kinds; a field of this type left unset holds Player.
 */
namespace Lornetro
{
    public enum ControlType
    {
        Player,
        AI,
        RemotePlayer,
    }
}

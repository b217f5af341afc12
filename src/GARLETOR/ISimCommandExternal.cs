namespace GARLETOR
{
    // Marks commands that come from outside the sim (player input or network) and are written to the command log.
    public interface ISimCommandExternal
    {
    }
}

/*
 * Passes a player id to the match referee's QuitGame. The id is -1 when the command is built
 * without one, and Save and Load add nothing to the base data.
 */
using Lornetro;
using GARLETOR;

public class SimCommandQuitGame : SimCommand, ISimCommandExternal
{
    private int playerId = -1;

    public SimCommandQuitGame() : base((ushort)SimCommandTypes.QuitGame)
    {

    }

    public SimCommandQuitGame(int playerId) : base((ushort)SimCommandTypes.QuitGame)
    {
        this.playerId = playerId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandQuitGame(playerId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;

        blackSimManager.ActiveState.matchReferee.QuitGame(playerId);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
	}
}

/*
 * Swaps a player's main agent. Run finds the challenger that owns the selected agent and calls its
 * SwapEddie with that id.
 */
using Lornetro;
using GARLETOR;

public class SimCommandSwapMainAgent : SimCommand, ISimCommandExternal
{
    public int selectedAgentId;

    public SimCommandSwapMainAgent() : base((ushort)SimCommandTypes.SwapMainAgent)
    {

    }

    public SimCommandSwapMainAgent(int selectedAgentId) : base((ushort)SimCommandTypes.SwapMainAgent, -1)
    {
        version = 1;
        this.selectedAgentId = selectedAgentId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandSwapMainAgent(selectedAgentId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;

        // swap and assign target
        SimPlayerChallenger player = blackSimManager.GetPlayerChallengerByAgentId(selectedAgentId);

        player.SwapEddie(selectedAgentId);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);

		// The id is written as a single byte and read back with ReadByte, so only ids from 0 to
		// 255 round-trip: 300 would load as 44.
		bw.Write((byte)selectedAgentId);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);

		selectedAgentId = br.ReadByte();
	}
}

/*
 * Turns autoplay on or off for the issuing source by passing isOn and sourceId to the active
 * state's ChangeAutoplayState. The flag is written after the base command data and read back in
 * the same order.
 */
using Lornetro;
using GARLETOR;

public class SimCommandAutoplay : SimCommand, ISimCommandExternal
{
    private bool isOn;

    public SimCommandAutoplay(bool isOn = true) : base((ushort)SimCommandTypes.AutoPlay)
    {
        this.isOn = isOn;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandAutoplay(isOn);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;
        blackSimManager.ActiveState.ChangeAutoplayState(blackSimManager, isOn, sourceId);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
		bw.Write(isOn);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
		isOn = br.ReadBoolean();
	}
}

/*
 * Carries an interaction result and an end flag to BlackSimManager.InsertInteractionResult. The
 * command is built with source id -1. Save and Load write the result as an Int32 and then the end
 * flag, after the base data.
 */
using Lornetro;
using GARLETOR;

public class SimCommandResultInteraction : SimCommand, ISimCommandExternal
{
    public int result;
    public bool isEnd;

    public SimCommandResultInteraction() : base((ushort)SimCommandTypes.ResultInteraction)
    {
    }

    public SimCommandResultInteraction(int result, bool isEnd = true) : base((ushort)SimCommandTypes.ResultInteraction, -1)
    {
        version = 1;
        this.result = result;
        // isEnd defaults to true. False marks a non-final result.
        this.isEnd = isEnd;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandResultInteraction(result, isEnd);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;

        blackSimManager.InsertInteractionResult(result, isEnd);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
		bw.Write(result);
		bw.Write(isEnd);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
		result = br.ReadInt32();
		isEnd = br.ReadBoolean();
	}
}

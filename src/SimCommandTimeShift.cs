/*
 * Announces a change of time period by posting a TimeShifted event with no source or target, and
 * with the period's integer value as its data.
 */
using Lornetro;
using GARLETOR;

public class SimCommandTimeShift : SimCommand, ISimCommandExternal
{
    public SimTimePeriods timePeriod;

    public SimCommandTimeShift() : base((ushort)SimCommandTypes.TimeShift)
    {

    }

    public SimCommandTimeShift(SimTimePeriods timePeriod) : base((ushort)SimCommandTypes.TimeShift, -1)
    {
        version = 1;
        this.timePeriod = timePeriod;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandTimeShift(timePeriod);
    }

    public override void Run(SimManager simManager)
    {
        var timeEvent = new BlackSimEvent(BlackSimEvent.Type.TimeShifted, null, null, (int)timePeriod);
        simManager.AddSimEvent(timeEvent);
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
		// The period is stored as one byte, so only enum values from 0 to 255 survive Save and
		// Load.
		bw.Write((byte)((int)timePeriod));
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
		timePeriod = (SimTimePeriods)br.ReadByte();
	}
}

/*
 * Records an autoplay target pick. Run resolves the id and stores it in the active state's ally
 * slot for Team1 objects or in the enemy slot otherwise. Save and Load carry the id as an Int32
 * after the base data.
 */
using Lornetro;
using GARLETOR;

public class SimCommandAutoplaySelectTarget : SimCommand, ISimCommandExternal
{
    public int targetId;

    public SimCommandAutoplaySelectTarget() : base((ushort)SimCommandTypes.SelectTargetAutoplay)
    {

    }

    public SimCommandAutoplaySelectTarget(int targetId) : base((ushort)SimCommandTypes.SelectTargetAutoplay)
    {
        // Only this constructor sets version 1. The parameterless one leaves version at its base
        // default.
        version = 1;
        this.targetId = targetId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandAutoplaySelectTarget(targetId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = (BlackSimManager)simManager;
        var target = blackSimManager.GetObjectByID(targetId);
        if (target == null)
        {
            // Unknown ids are ignored, which leaves both stored picks unchanged.
            return;
        }
        // Kept as Team1's picks (the player's side on one device, the host's in a real-time match): the same in both devices' sims.
        if (target.faction == FactionType.Team1)
        {
            blackSimManager.ActiveState.AutoplayPickedTargetAlly = targetId;
            return;
        }
        blackSimManager.ActiveState.AutoplayPickedTarget = targetId;
    }

	public override void Save(System.IO.BinaryWriter bw)
	{
		base.Save(bw);
		bw.Write(targetId);
	}

	public override void Load(System.IO.BinaryReader br)
	{
		base.Load(br);
		targetId = br.ReadInt32();
	}
}

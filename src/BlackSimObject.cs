/*
 * Defines a JSON-marked simulation object that carries only a name, copies it when cloned and
 * otherwise ticks as its base does.
 */
using common.x.tinyjson;
using Newtonsoft.Json;
using GARLETOR;

[JsonObject]
public class BlackSimObject : SimObject
{
    public string name;
    
    public BlackSimObject()
    {
    }

    public BlackSimObject(BlackSimObject source)
    {
		name = source.name;
		
    }

    /// <summary>
    /// Clones through the copy constructor, which copies only name, and does not use the passed
    /// state.
    /// </summary>
    protected override SimObject Clone(SimState simState)
    {
        return new BlackSimObject(this);
    }

    public override void Tick()
    {
        base.Tick();
    }

}

/*
 * Named tunable holding a raw string value, which ToString formats with its id and name.
 */
namespace Lornetro
{
  public class SimVariableDefinition : SimTunableObject
  {
    public string value;

    public SimVariableDefinition() : base (SimDataTypes.Variable)
    {
    }

    public override string ToString ()
    {
      return string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5875), id, name, value);
    }
  }
}

/*
 * Holds objective handlers keyed by objective type and each tracked objective's type.
 */
using System.Collections.Generic;
using Lornetro;

public partial class SimObjectiveManager
{
  private Dictionary<SimObjectiveType, ObjectiveHandler> objectiveHandlers;

  public partial class TrackedObjective
  {
    public readonly SimObjectiveType objectiveType;
  }
}

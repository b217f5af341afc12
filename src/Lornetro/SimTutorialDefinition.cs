/*
 * Tutorial record that exposes its fields through ITutorialData and decodes its meta JSON string
 * into a string dictionary the first time Meta is read.
 */
using GARLETOR;
using System.Collections.Generic;
using UnityEngine;

namespace Lornetro
{
  public class SimTutorialDefinition : SimTunableObject, ITutorialData
  {
    public string behaviourName;
    public string questId;
    public string appState;
    public string triggerName;
    public bool isEnabled;
    public string meta;

    // this is not a reference because the target tutorial might be created after this one
    // this ensures properper sequences even across different worlds
    public int? requireCompletionId;

    /// <summary>
    /// Holds the id of the following tutorial as a plain number rather than a reference.
    /// </summary>
    public int nextId;

    public SimTutorialDefinition() : base(SimDataTypes.Tutorial)
    {

    }

    #region implemented abstract members of ITutorialData
    public int Id { get { return this.id; } }
    public bool IsEnabled { get { return this.isEnabled; } }
    public string Name { get { return this.name; } }
    public string AppState { get { return this.appState; } }
    public string TriggerName { get { return this.triggerName; } }
    public string BehaviourName { get { return this.behaviourName; } }
    #endregion

    public override string ToString ()
    {
      return string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8617), this.id,this.name,this.behaviourName,this.questId);
    }

    /// <summary>
    /// Set by Meta on first read and reused afterwards.
    /// </summary>
    private Dictionary<string, string> tutorialMeta;

    public Dictionary<string, string> Meta {
      get {
        if (this.tutorialMeta == null) {
          // A null or empty meta string yields an empty dictionary rather than null.
          if (string.IsNullOrEmpty (this.meta))
            this.tutorialMeta = new Dictionary<string, string> ();
          else {
            // Escape characters are substituted before parsing so the stored text loads as JSON.
            string jsonString = TalviNia.ConvertEscapeChars.Substitute (this.meta);
            var state = common.x.tinyjson.JSON.Load (jsonString);
            common.x.tinyjson.JSON.MakeInto <Dictionary<string, string>> (state, out this.tutorialMeta);
          }
        }
        return this.tutorialMeta;
      }
    }
  }
}

using System.Collections;
using System.Collections.Generic;

using TalviNia.Tags;
using Lornetro;
using Game.UI;

/// <summary>
/// Battle dialog cut scene.
/// </summary>
public class BattleDialogCutScene : BaseDialogCutScene
{
  private GameplayScreen _gs;
  private VisualManager _vm;

  /// <summary>
  /// The GameplayScreen
  /// </summary>
  /// <value>The g screen.</value>
  private GameplayScreen GScreen {
    get {
      if (_gs == null) {
        _gs = GameplayServiceLocatorHelper.Get<GameplayScreen> ();
      }
      return _gs;
    }
  }

  /// <summary>
  /// The Visual Manager.
  /// </summary>
  /// <value>The v manager.</value>
  private VisualManager VManager {
    get {
      if (_vm == null) {
        _vm = GameplayServiceLocatorHelper.Get<VisualManager> ();
      }
      return _vm;
    }
  }

  /// <summary>
  /// The CutScene's model.
  /// </summary>
  /// <value>The cs model.</value>
  private BattleDialogCutScene.BattleDialogCutSceneModel CsModel {
    get { 
      return data as BattleDialogCutScene.BattleDialogCutSceneModel; 
    }
  }

  /// <summary>
  /// Raises the awake event.
  /// </summary>
  void Awake ()
  {
    HideAllDialogs ();
  }

  /// <summary>
  /// Configures the cut scene.
  /// </summary>
  public override void ConfigureCutScene ()
  {
    BattleDialogCutSceneModel csModel = data as BattleDialogCutSceneModel;
    if (csModel == null)
      return;
  }

  /// <summary>
  /// Cuts the scene sequence.
  /// </summary>
  /// <returns>The scene sequence.</returns>
  public override IEnumerator CutSceneSequence ()
  {
    Singleton<TimeManager>.Instance.ResumeStandardTimeScale ();
    BlackcombServiceLocator.Get<BlackcombTutorialManager> ().SendTutorialEvent (TutorialEvents.BATTLE_DIALOGUE_START, string.Empty);

    // Disable Battle Hud and disable Guidance hand if any
    if (GScreen != null) {
      GScreen.DisableHudUI (true, false, true);
      VManager.ToggleAllInfoBars(false);
    }

    // Loop through our dialogs, but don't instantiate another dialog until
    // the current one has slid off screen entirely
    for (int i = 0; i < CsModel.dialogs.Count; ++i) {
      shouldSkipCurrent = false;

      // Create the current dialog
      StartCoroutine (DisplayDialog (CsModel.dialogs [i]));

      while (!shouldSkipCurrent) {
        yield return null;
      }

      shouldSkipCurrent = false;

      // Hide the current dialog
      HideAllDialogsWithTween ();

      // Wait for current near box to reset to default position
      while (rightDialogBox.IsBusy || leftDialogBox.IsBusy) {
        yield return null;
      }
      HideAllDialogs ();
    }

    BlackcombServiceLocator.Get<BlackcombTutorialManager> ().SendTutorialEvent (TutorialEvents.BATTLE_DIALOGUE_END, string.Empty);
    Singleton<TimeManager>.Instance.ApplySpeed (false);
  }

  /// <summary>
  /// The model object for BattleDialogCutScenes.
  /// </summary>
  public class BattleDialogCutSceneModel : BaseDialogCutScene.DialogCutSceneModel
  {
    public BattleDialogCutSceneModel (List<Dialog> dialogs, bool isAutoplay) : base(dialogs, isAutoplay)
    {
    }
  }
}

using System;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// General factory for generating CutScenes.
/// </summary>
public class CutSceneFactory
{
    /// <summary>
    /// Generates a title subtitle cutscene.
    /// </summary>
    /// <returns>The subtitle cutscene.</returns>
    /// <param name="title">Title.</param>
    /// <param name="subtitle">Subtitle.</param>
    /// <param name="parent">Parent.</param>
    public static CutScene TitleSubtitleCutscene(string title, string subtitle, UnityEngine.Transform parent)
    {
        CutScene titleSubtitleCutScene = PoolManager.Pools["CutScenes"].Spawn("TitleSubtitleCutScene", parent).GetComponent<CutScene>();
        titleSubtitleCutScene.spawnPool = PoolManager.Pools["CutScenes"];

        AdjustCutScene(titleSubtitleCutScene);

        TitleSubtitleCutScene.TitleSubtitleCutSceneModel csModel = new TitleSubtitleCutScene.TitleSubtitleCutSceneModel (title, subtitle);
        titleSubtitleCutScene.SetCutSceneData (csModel);
        titleSubtitleCutScene.ConfigureCutScene ();
        return titleSubtitleCutScene;
    }

    public static CutScene StoryCutScene(Lornetro.SimDialogueDefinition dialogDef, UnityEngine.Transform parent, StoryScreen storyScreen)
    {
        CutScene storyScene = PoolManager.Pools["StoryCutScenes"].Spawn("StoryCutScenePanel", parent).GetComponent<CutScene>();
        storyScene.spawnPool = PoolManager.Pools["StoryCutScenePool"];

        AdjustCutScene(storyScene);

        StoryCutScenePanel.StoryCutScenePanelModel csModel = new StoryCutScenePanel.StoryCutScenePanelModel(dialogDef, storyScreen);
        storyScene.SetCutSceneData(csModel);
        storyScene.ConfigureCutScene();
        return storyScene;
    }

    /// <summary>
    /// Generates a character presentation cutscene.
    /// </summary>
    /// <returns>The presentation.</returns>
    /// <param name="title">Title.</param>
    /// <param name="subtitle">Subtitle.</param>
    /// <param name="cModel">C model.</param>
    /// <param name="parent">Parent.</param>
	public static CutScene CharacterPresentation (String title, String subtitle, CharacterViewModel cModel, UnityEngine.Transform parent)
	{
		CutScene characterPresentation = PoolManager.Pools["CutScenes"].Spawn("CharacterPresentationCutScene", parent).GetComponent<CutScene>();
		characterPresentation.spawnPool = PoolManager.Pools["CutScenes"];

		AdjustCutScene(characterPresentation);

		CharacterPresentationCutScene.CharacterPresentationCutSceneModel csModel = new CharacterPresentationCutScene.CharacterPresentationCutSceneModel(title,subtitle, cModel);
		characterPresentation.SetCutSceneData (csModel);
		characterPresentation.ConfigureCutScene ();
		return characterPresentation;
	}

    /// <summary>
    /// Generates a battle Dialog cutscene.
    /// </summary>
    /// <returns>The dialog.</returns>
    /// <param name="dialogs">Dialogs.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="isAutoplay">If set to <c>true</c> is automatically displayed for a fixed amount of time.</param>
    public static CutScene BattleDialog(List<Dialog> dialogs, UnityEngine.Transform parent, bool isAutoplay = false)
    {
      CutScene battleDialogCutScene = PoolManager.Pools["BattleDialogCutScenes"].Spawn("BattleDialogCutScenePanel", parent).GetComponent<CutScene>();
      battleDialogCutScene.spawnPool = PoolManager.Pools["BattleDialogCutScenePool"];
      AdjustCutScene(battleDialogCutScene);
      
      BattleDialogCutScene.BattleDialogCutSceneModel csModel = new BattleDialogCutScene.BattleDialogCutSceneModel (dialogs, isAutoplay);
      battleDialogCutScene.SetCutSceneData (csModel);
      battleDialogCutScene.ConfigureCutScene ();
      return battleDialogCutScene;
    }

    /// <summary>
    /// Creates a Skill Level up cutscene.
    /// </summary>
    /// <returns>The level up.</returns>
    /// <param name="abilityDeltas">A dictionary containing the abilities that were levelled up and the amounts to be added to its label.</param>
    /// <param name="parent">Parent.</param>
    public static CutScene SkillLevelUp(Dictionary<AbilityViewModel, int> abilityDeltas, UnityEngine.Transform parent)
    {
      CutScene skillLevelupCutScene = PoolManager.Pools["SkillLevelUpCutScenes"].Spawn("SkillLevelUpCutScenePanel", parent).GetComponent<CutScene>();
      AdjustCutScene(skillLevelupCutScene);

      SkillLevelUpCutScene.SkillLevelUpCutSceneModel csModel = new SkillLevelUpCutScene.SkillLevelUpCutSceneModel (abilityDeltas);
      skillLevelupCutScene.SetCutSceneData(csModel);
      skillLevelupCutScene.ConfigureCutScene();
      skillLevelupCutScene.spawnPool = PoolManager.Pools["SkillLevelUpCutSceneScenePool"];
      return skillLevelupCutScene;
    }

    /// <summary>
    /// Creates a battle pool dialog cutscene using the specified pool.
    /// </summary>
    /// <returns>The dialog.</returns>
    /// <param name="pool">Pool.</param>
    /// <param name="dialogs">Dialogs.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="isAutoplay">If set to <c>true</c> is automatically displayed for a fixed amount of time.</param>
    public static CutScene GenericDialog(SpawnPool pool, List<Dialog> dialogs, UnityEngine.Transform parent, bool isAutoplay = false)
    {
      CutScene battleDialogCutScene = pool.Spawn("BattleDialogCutScenePanel", parent).GetComponent<CutScene>();
      battleDialogCutScene.spawnPool = pool;
      AdjustCutScene(battleDialogCutScene);
      
      BattleDialogCutScene.BattleDialogCutSceneModel csModel = new BattleDialogCutScene.BattleDialogCutSceneModel (dialogs, isAutoplay);
      battleDialogCutScene.SetCutSceneData (csModel);
      battleDialogCutScene.ConfigureCutScene ();
      return battleDialogCutScene;
    }

    /// <summary>
    /// Generates a world name cutscene.
    /// </summary>
    /// <returns>The presentation.</returns>
    /// <param name="title">Title.</param>
    /// <param name="subtitle">Subtitle.</param>
    /// <param name="parent">Parent.</param>
    public static CutScene WorldNameCutScene (string title, string subtitle, UnityEngine.Transform parent)
    {
      CutScene worldNamePresentation = PoolManager.Pools["WorldNameCutScenePool"].Spawn("WorldNameCutScenePanel", parent).GetComponent<CutScene>();
      worldNamePresentation.spawnPool = PoolManager.Pools["CutScenes"];
      
      AdjustCutScene(worldNamePresentation);
      
      TitleSubtitleCutScene.TitleSubtitleCutSceneModel csModel = new TitleSubtitleCutScene.TitleSubtitleCutSceneModel (title,subtitle);
      worldNamePresentation.SetCutSceneData (csModel);
      worldNamePresentation.ConfigureCutScene ();
      return worldNamePresentation;
    }

    /// <summary>
    /// Adjust the cut scene.
    /// </summary>
    /// <param name="cutscene">Cutscene.</param>
    private static void AdjustCutScene(CutScene cutscene)
    {
        cutscene.IsSpawned = true;
        cutscene.transform.localScale = UnityEngine.Vector3.one;
        cutscene.transform.localPosition = UnityEngine.Vector3.zero;
    }
}

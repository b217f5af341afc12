/*
 * Shows one line of story dialogue. ConfigureCutScene localizes the speaker name and text and
 * picks enemy or player style from the dialogue type. It fills both dialog boxes the same way and
 * then hides them. CutSceneSequence starts the story screen's character display, shows only the
 * box on the speaker's side and waits until neither box is busy. It then waits for a mouse press,
 * which Update records, and finally hides both boxes and waits again.
 */
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using TalviNia;
using Tags = TalviNia.Tags;
using UnityEngine;

public class StoryCutScenePanel : CutScene
 {
    [Tags.RagTag("LeftDialogBox")]
    BattleDialogBox leftDialogBox;

    [Tags.RagTag("RightDialogBox")]
    BattleDialogBox rightDialogBox;

    StoryCutScenePanelModel storyCutSceneModel;

    bool shouldSkipCurrent;

    public class StoryCutScenePanelModel
    {
        public SimDialogueDefinition dialogDef;
        public StoryScreen storyScreen;

        public StoryCutScenePanelModel(SimDialogueDefinition dialogDef, StoryScreen storyScreen)
        {
            this.dialogDef = dialogDef;
            this.storyScreen = storyScreen;
        }
    }

    public override void ConfigureCutScene( )
    {
        base.ConfigureCutScene( );
        storyCutSceneModel = data as StoryCutScenePanelModel;

        // For any other data the method returns after the base setup, and the boxes stay
        // unconfigured.
        if ( storyCutSceneModel == null )
            return;

        var dialogPlayerName = TalviNia.LocManager.Instance.GetLocString(storyCutSceneModel.dialogDef.speakerName);
        var dialogText = TalviNia.LocManager.Instance.GetLocString(storyCutSceneModel.dialogDef.locText);
        // Every dialogue type other than Enemy uses the player style.
        var type = Dialog.ActorType.PLAYER;
        if (storyCutSceneModel.dialogDef.dialogueType == Lornetro.SimDialogueType.Enemy)
        {
            type = Dialog.ActorType.ENEMY;
        }

        // Both boxes are activated, initialised and filled, so either side can be shown later.
        leftDialogBox.gameObject.SetActive(true);
        leftDialogBox.Init( );
        leftDialogBox.Configure( null, dialogText, type );
        leftDialogBox.SetCharacterName( dialogPlayerName );

        rightDialogBox.gameObject.SetActive(true);
        rightDialogBox.Init( );
        rightDialogBox.Configure( null, dialogText, type );
        rightDialogBox.SetCharacterName( dialogPlayerName );
        

        leftDialogBox.Hide( );
        rightDialogBox.Hide( );
    }

    public override IEnumerator CutSceneSequence( )
    {
        // Clearing the flag first means a press made before this run does not skip it.
        shouldSkipCurrent = false;
        // Only "left" and "Left" match; any other value, including "LEFT", uses the right box and
        // character index 1.
        bool speakerLeft = this.storyCutSceneModel.dialogDef.speakerPosition == "left" || this.storyCutSceneModel.dialogDef.speakerPosition == "Left";
        StartCoroutine(this.storyCutSceneModel.storyScreen.ShowCharacterModels(this.storyCutSceneModel.dialogDef.Characters, speakerLeft ? 0 : 1));
        if (speakerLeft)
        {
            leftDialogBox.Show( );
            leftDialogBox.ShowWithTween( );
        } 
        else 
        {
            rightDialogBox.Show( );
            rightDialogBox.ShowWithTween( ); 
        }

        // A press made while a box is still busy sets the flag, so the next loop then ends at
        // once.
        while (rightDialogBox.IsBusy || leftDialogBox.IsBusy)
        {
            yield return null;
        }

        while (!shouldSkipCurrent)
        {
            yield return null;
        }

        // Both boxes are hidden, although only one was shown.
        leftDialogBox.HideWithTween( );
        rightDialogBox.HideWithTween( );
        while (rightDialogBox.IsBusy || leftDialogBox.IsBusy)
        {
            yield return null;
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            shouldSkipCurrent = true;
            // The message goes to components on this object that have an AType0 method; nothing
            // fails when none exists.
            this.SendMessage("AType0", SendMessageOptions.DontRequireReceiver);
        }
    }
}

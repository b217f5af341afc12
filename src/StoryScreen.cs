/*
 * Runs a story cutscene screen. When pushed, it reads the story definition from the transition
 * payload, picks and starts background music, and waits for Live2D and quest state loading. It
 * then lays out and loads one model per cutscene character, fades in and plays the cutscene
 * through CutSceneManager. Skipping, by button or back key, calls FinishStory and then EndStory,
 * which waits for the end-quest call and may show first-play loot. StoryEndCoroutine then restores
 * the map camera and picks the next screen from world and location progress. characterModelDict is
 * the shared state: it is filled during initialization, read by ShowCharacterModels and emptied in
 * OnPop.
 */
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services;
using blackcomb.common.services.match;
using blackcomb.common.services.quest;
using blackcomb.client.services;
using blackcomb.client.services.match;
using online.common.services.photon;
using TalviNia;
using TalviNia.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class StoryScreen : BlackcombScreen
{
    [RagTag("Story_Label")]
    private UILabel storyLabel;

    [RagTag("Back_Btn")]
    private UIButton backButton;

    [RagTag("Skip_Btn")]
    private UIButton skipButton;

    [SerializeField]
    private GameObject storyPanelPrefab;

    [SerializeField]
    private List<Camera> characterCameras;

    [SerializeField]
    private List<Transform> characterLocators;

    private CutSceneManager csManager;

    private VisualObjectsCreator objectsCreator;

    [RagTag("CharacterContainer")]
    private Transform characterContainer;

    [RagTag("BlackShaderManager")]
    public BlackShaderManager shaderManager;

    /// <summary>
    /// Maps each character name to its loaded model. Dictionary.Add in LoadCharacterModel throws on
    /// a repeated name, and OnPop destroys and clears every entry so a later push starts empty.
    /// </summary>
    private Dictionary<string, GameObject> characterModelDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Z distance that ShowCharacterModels adds to push a model back from its current local
    /// position.
    /// </summary>
    private const float offScreenOffset = 2500f;

    private void LoadingErrorCallback()
    {
    }

    /// <summary>
    /// Coroutine started by OnEnterScreen. Each step waits on the one before it, so the cutscene
    /// starts only after music, Live2D assets, the cutscene camera, character models, quest state
    /// and the fade-in are handled.
    /// </summary>
    public IEnumerator InitializeScreen(SimStoryDefinition storyDef)
    {
        Benchmark benchmark;
        AudioClip backgroundMusic;
        MapController mapController;
        // Hidden for the whole setup. OnSkipButton also checks csManager.IsProcessing, so a
        // back-key skip before processing starts does nothing.
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(false);
        }
        benchmark = new Benchmark();
        // Music lookup falls through three sources: the world's primary label, its second label,
        // then the MenuMusicLoop asset. A null asset or a null clip moves on to the next source.
        AudioClipAsset backgroundMusicAsset = AudioAssetsManager.GetAudioClipAsset(storyDef.World.backgroundMusicLabel);
        if (backgroundMusicAsset == null)
        {
            backgroundMusicAsset = AudioAssetsManager.GetAudioClipAsset(storyDef.World.backgroundMusicLabel2);
        }
        if (backgroundMusicAsset != null)
        {
            // Resolves the clip from the name of the clip on the asset prefab's AudioSource, using
            // that name to find its prefab index.
            string backgroundMusicPrefabName = backgroundMusicAsset.prefab.GetComponent<AudioSource>().clip.name;
            int prefabIndex = backgroundMusicAsset.GetPrefabIndex(backgroundMusicPrefabName);
            backgroundMusic = backgroundMusicAsset.GetAudioClip(prefabIndex);
        }
        else
        {
            backgroundMusic = null;
        }
        if (backgroundMusic == null)
        {
            backgroundMusicAsset = AudioAssetsManager.GetAudioClipAsset("MenuMusicLoop");
            if (backgroundMusicAsset != null)
            {
                string backgroundMusicPrefabName = backgroundMusicAsset.prefab.GetComponent<AudioSource>().clip.name;
                int prefabIndex = backgroundMusicAsset.GetPrefabIndex(backgroundMusicPrefabName);
                backgroundMusic = backgroundMusicAsset.GetAudioClip(prefabIndex);
            }
        }

        // Skips starting music when a loop is already playing, so an ongoing track is not
        // restarted.
        if (backgroundMusic != null && !Singleton<AudioManager>.Instance.CheckMusicPrefabLoopPlaying())
        {
            Singleton<AudioManager>.Instance.PlayMusicPrefabLoop(backgroundMusic);
        }
        // Yields a Live2D load context for the story resources under this transform, waits two
        // frames, then polls the static completion flag once per frame.
        yield return new Live2DModelLoadContext(storyDef.Resources, base.transform);
        yield return null;
        yield return null;
        while (!GARLETORLive2DLoader.LOADING_COMPLETE)
        {
            yield return null;
        }

        mapController = BlackcombServiceLocator.Get<MapController>();
        // Switches the map to its cutscene camera before building the cutscene; StoryEndCoroutine
        // switches it back by passing false.
        yield return StartCoroutine(mapController.TriggerCutSceneCamera(true));
        csManager = new CutSceneManager(storyDef.Resources);
        // For each SFX entry whose prefab name matches no label clip name in any audio pool, the
        // name is cut after its first slash. For example "Folder/Clip" becomes "Clip", and a name
        // with no slash is kept.
        for (int i = 0; i < csManager.Cutscene.Count; i++)
        {
            CutSceneSFXDefinition sfxDef = csManager.Cutscene[i] as CutSceneSFXDefinition;
            if (sfxDef != null)
            {
                AudioManager.AudioPool sfxPool = Singleton<AudioManager>.Instance.AssetPools.Find((AudioManager.AudioPool pool) => (pool.labels.Find((AudioManager.AudioLabel label) => (label.clipName == sfxDef.SFX_PrefabName)) != null));
                if (sfxPool == null)
                {
                    int actual = sfxDef.SFX_PrefabName.IndexOf('/');
                    sfxDef.SFX_PrefabName = ((actual < 0) ? sfxDef.SFX_PrefabName : sfxDef.SFX_PrefabName.Remove(0, actual + 1));
                }
            }
        }
        // Characters are spaced 10/UIScale apart on x at z 2125. With three characters and UIScale
        // 1, spacing is 10 and startPos.x is -10 + 5 = -5, so the holders sit at -5, 5 and 15.
        float numCharacters = (float)csManager.Characters.Count;
        Vector3 spacing = new Vector3(10f / BlackcombUIController.UIScale, 0, 0);
        Vector3 half = spacing / 2f;
        Vector3 startPos = (-1f * spacing * (numCharacters - 1f) / 2f) + half;
        startPos.z = 2125f;
        for (int i = 0; (float)i < numCharacters; ++i)
        {
            // Creates an empty holder named after the character on layer StoryCamera1,
            // StoryCamera2 and so on. The model itself is loaded separately and parented to the
            // screen, not to this holder.
            GameObject characterAsset = new GameObject(csManager.Characters[i]);
            characterAsset.transform.parent = transform;
            Vector3 localPos = (spacing * i) + startPos;
            characterAsset.transform.localPosition = localPos;
            characterAsset.layer = LayerMask.NameToLayer("StoryCamera" + (i + 1));
            // Assigned before LoadCharacterModel because that method builds the model through
            // objectsCreator.
            objectsCreator = new VisualObjectsCreator();
            MultiItemDefintion multidef = csManager.UseCharacter(i).MultiItemDef;
            LoadCharacterModel(csManager.Characters[i], multidef.Model_Prefab);
        }
        // After a short delay, waits for quest state loading. The fade-in runs only when a
        // FadeScreen service is returned.
        yield return new WaitForSeconds(0.2f);
        while (BlackcombQuestClient.IS_QUEST_STATE_LOADING)
        {
            yield return null;
        }
        FadeScreen fader = BlackcombServiceLocator.Get<FadeScreen>();

        if (fader != null)
        {
            yield return StartCoroutine(fader.FadeIn());
        }

        // This coroutine ends only when cutscene processing finishes.
        yield return StartCoroutine(csManager.ProcessCutscene());
    }

    /// <summary>
    /// Hides location nodes, which OnPop shows again. Initialization starts only when the
    /// transition payload holds a SimStoryDefinition; any other payload leaves the screen unbuilt.
    /// </summary>
    private void OnEnterScreen()
    {
        if (BlackcombServiceLocator.IsRegistered<LocationManager>())
        {
            BlackcombServiceLocator.Get<LocationManager>().HideNodes();
        }
        SimStoryDefinition simStoryDef = Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload().screenSimDefinition as SimStoryDefinition;
        if (simStoryDef != null)
        {
            StartCoroutine(InitializeScreen(simStoryDef));
        }
    }

    public override void OnPush()
    {
        base.OnPush();
        OnEnterScreen();
    }

    /// <summary>
    /// Instantiates the model and moves it and all its child transforms onto the layer whose name
    /// StopAllConnections returns. It then centres the model on the screen transform, registers the
    /// prefab's materials with the shader manager when one is set, and records the model under
    /// imageRef.
    /// </summary>
    private void LoadCharacterModel(string imageRef, GameObject modelPrefab)
    {
        GameObject model = objectsCreator.CreateModel(modelPrefab);
        model.transform.parent = base.transform;
        foreach (Transform child in model.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = LayerMask.NameToLayer(AuthenticatePhotonClientResponse.StopAllConnections("", 6485));
        }
        model.transform.localPosition = Vector3.zero;
        if (shaderManager != null)
        {
            shaderManager.AddMaterials(modelPrefab);
        }
        characterModelDict.Add(imageRef, model);
    }

    /// <summary>
    /// Collects the models whose keys are not in characters and pushes each back by
    /// offScreenOffset. It then either mirrors the model on x (speakerPosition 1) or shifts it 20
    /// units left. Models with a DialogueAnimator are dimmed, have their skinned mesh renderers
    /// enabled and get a speaker or dim animation. The first model without an animator ends the
    /// coroutine, so any remaining models are left as they were.
    /// </summary>
    public IEnumerator ShowCharacterModels(List<string> characters, int speakerPosition = -1)
    {
        List<GameObject> characterModels = new List<GameObject>();
        foreach (KeyValuePair<string, GameObject> pair in characterModelDict)
        {
            if (!characters.Contains(pair.Key))
            {
                characterModels.Add(pair.Value);
            }
        }

        Vector3 offsetPosition = new Vector3(0, 0, offScreenOffset);
        DebugUtils.Log(DebugUtils.Type.ANDY, "speakerPosition=" + speakerPosition.ToString());
        foreach (GameObject character in characterModels)
        {
            DialogueAnimator animator = character.GetComponent<DialogueAnimator>();
            Vector3 originalPosition = character.transform.localPosition;
            character.transform.localPosition = originalPosition + offsetPosition;
            // Scale is the inverse of UIScale, so UIScale 2 gives 0.5; the speaker mirror negates
            // only x.
            float originalScale = 1 / BlackcombUIController.UIScale;

            if (speakerPosition == 1)
            {
                character.transform.localScale = new Vector3(-1 * originalScale, originalScale, originalScale);
            }
            else
            {
                Vector3 positionOffset = new Vector3(-20, 0, 0);
                character.transform.localPosition += positionOffset;
            }

            if (animator == null)
            {
                yield break;
            }

            animator.DimState = DialogueAnimator.DIMMED;
            SkinnedMeshRenderer[] components = character.GetComponents<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in components)
            {
                DebugUtils.Log(DebugUtils.Type.RYAN, "Animation start time enabned");
                skinnedMeshRenderer.enabled = true;
            }
            Transform dialoguePosition = animator.DialogueLocation;
            animator.ResetAnim();

            if (speakerPosition == 1)
            {
                animator.TriggerAnim(DialogueAnimator.SPEAKER, dialoguePosition.localPosition, dialoguePosition.localPosition);
            }
            else
            {
                // The dim animation ends at the dialogue location mirrored on x, so x 30 ends at
                // -30.
                Vector3 endingPosition = dialoguePosition.localPosition;
                endingPosition.x *= -1;
                animator.TriggerAnim(DialogueAnimator.DIM, dialoguePosition.localPosition, endingPosition);
            }
        }
    }

    /// <summary>
    /// Destroys every loaded model, stops the music loop and restores location nodes before the
    /// base pop.
    /// </summary>
    public override void OnPop()
    {
        foreach (KeyValuePair<string, GameObject> pair in characterModelDict)
        {
            UnityEngine.Object.Destroy(pair.Value);
        }
        characterModelDict.Clear();
        Singleton<AudioManager>.Instance.StopMusicPrefabLoop();

        if (BlackcombServiceLocator.IsRegistered<LocationManager>())
        {
            BlackcombServiceLocator.Get<LocationManager>().ShowNodes();
        }
        base.OnPop();
    }

    /// <summary>
    /// Hides the skip button and starts EndStory without waiting for it; this coroutine itself ends
    /// after one frame.
    /// </summary>
    private IEnumerator FinishStory()
    {
        if (skipButton != null)
        {
            skipButton.gameObject.SetActive(false);
        }
        StartCoroutine(EndStory());
        yield return null;
    }

    private void StoryEnded()
    {
        StartCoroutine(StoryEndCoroutine());
    }

    /// <summary>
    /// Restores the map camera, applies any item transaction response to the user cache, then picks
    /// the next screen. Every path that leaves gameFinished false ends on the QuestScreen for this
    /// location.
    /// </summary>
    private IEnumerator StoryEndCoroutine()
    {
        MapController mapController = BlackcombServiceLocator.Get<MapController>();
        yield return StartCoroutine(mapController.TriggerCutSceneCamera(false));
        BlackcombMatchClient matchClient = BlackcombOnlineManager.Instance.Client.MatchClient;
        if (matchClient.ItemTxResponse != null)
        {
            BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(matchClient.ItemTxResponse);
        }
        SimEventBaseDefinition nextEvent = storyDef.Location.NextEvent(storyDef);
        BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        // The special routing below applies only when the story's play count is exactly 1.
        bool worldFinished = storyDef.NumberOfPlays(questClient) == 1;
        bool gameFinished = false;

        if (worldFinished)
        {
            // Each branch compares completionInfo with a different StopAllConnections result. The
            // first two unlock difficulty index 1 or 2 of the world and go to the home screen, and
            // only the first sends OnWorldFinished.
            if (storyDef.Location.IsCleared(questClient) && storyDef.Location.completionInfo == AuthenticatePhotonClientResponse.StopAllConnections("", 7182))
            {
                Singleton<NotificationService>.Instance.AddNewDifficulty(storyDef.Location.World.Difficulties[1]);
                Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload
                {
                    animate = true
                }, true);
                gameFinished = true;
                Singleton<EventBus>.Instance.Send<OnWorldFinished>(new OnWorldFinished(storyDef.World));
            }
            else if (storyDef.Location.IsCleared(questClient) && storyDef.Location.completionInfo == AuthenticatePhotonClientResponse.StopAllConnections("", 6108))
            {
                Singleton<NotificationService>.Instance.AddNewDifficulty(storyDef.Location.World.Difficulties[2]);
                Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload
                {
                    animate = true
                }, true);
                gameFinished = true;
            }
            else if (BlackcombServiceLocator.Get<BlackcombTutorialManager>().IsTutorialActive
                     && storyDef.Location.IsCleared(questClient) && storyDef.Location.completionInfo == AuthenticatePhotonClientResponse.StopAllConnections("", 5780))
            {
                // In an active tutorial this branch starts no transition, but it still suppresses
                // the QuestScreen fallback.
                gameFinished = true;
            }
            else if (nextEvent == null)
            {
                // When the location has no next event, moves to the world's next event on the
                // WorldScreen. If there is none, gameFinished stays false and the QuestScreen
                // fallback runs.
                SimEventBaseDefinition nextLocation = storyDef.World.NextEvent(storyDef);
                if (nextLocation != null)
                {
                    Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<WorldScreen>(new WorldScreenModelPayload
                    {
                        screenSimDefinition = storyDef.World,
                        locDef = nextLocation.Location,
                        animate = true
                    }, false);
                    gameFinished = true;
                    Singleton<EventBus>.Instance.Send<OnLocationFinished>(new OnLocationFinished(storyDef.Location));
                }
            }
        }

        // Sent on every path, before the fallback transition.
        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.STORY_COMPLETE, string.Empty);

        if (!gameFinished)
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(new QuestScreenModelPayload
            {
                screenSimDefinition = storyDef.Location
            }, false);
        }
    }

    private IEnumerator EndStory()
    {
        // Starts the end-quest call for this story and polls WaitingForMatchEnd each frame before
        // reading any results.
        Singleton<MatchClientManager>.Instance.EndStoryQuest(storyDef.id).Execute(120f);
        while (Singleton<MatchClientManager>.Instance.WaitingForMatchEnd)
        {
            yield return null;
        }
        // On the first play with loot output, the loot popup's OK action runs StoryEnded;
        // otherwise StoryEnded runs at once.
        if (BlackcombOnlineManager.Instance.Client.QuestClient.NumberOfPlays(storyDef.id) == 1)
        {
            BlackcombMatchClient matchClient = BlackcombOnlineManager.Instance.Client.MatchClient;
            blackcomb.common.services.loot.LootTableEvaluatorOutput lootTableEvaluatorOutput = matchClient.LootTableOutput;
            if (lootTableEvaluatorOutput != null)
            {
                LootResultScreenPopup lootResultPopup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>(AuthenticatePhotonClientResponse.StopAllConnections("", 8371));
                lootResultPopup.InitializeScreen(new List<blackcomb.common.services.loot.LootTableEvaluatorOutput> { lootTableEvaluatorOutput }, false, AuthenticatePhotonClientResponse.StopAllConnections("", 9149), true);
                lootResultPopup.SetOkAction(StoryEnded);
            }
            else
            {
                DebugUtils.Log(DebugUtils.Type.CLIFF, "NO LOOT WHEN FIRST");
                StoryEnded();
            }
        }
        else
        {
            StoryEnded();
        }
    }

    [RagTagButton("Skip_Btn")]
    public void OnSkipButton()
    {
        // Does nothing before csManager exists or while it is not processing, for example during
        // setup.
        if (csManager != null && csManager.IsProcessing)
        {
            csManager.FinishProcessing(false);
            StartCoroutine(FinishStory());
        }
    }

    [RagTagButton("Back_Btn")]
    public void OnBackButton()
    {
        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(new QuestScreenModelPayload
        {
            screenSimDefinition = storyDef.Location
        }, false);
    }

    /// <summary>
    /// The device back key takes the skip path, not OnBackButton, so it ends the quest rather than
    /// leaving for the QuestScreen.
    /// </summary>
    private void Update()
    {
        if (CheckBackButtonPress())
        {
            OnSkipButton();
        }
    }
}

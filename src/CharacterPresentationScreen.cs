/*
 * Presents a newly acquired or evolved character. InitializeScreen must run first to store the
 * view model, screen type and rare flag; enabling the object then starts DisplaySequence. That
 * coroutine waits for screen transitions and the character pool, queues a localized cut scene
 * whose end fades the flash sprite, and configures the info and stats panels. It then builds the
 * 3D model, waits until the flash has mostly faded, and shows the stats, plays the audio and runs
 * the VFX. The OK button runs a one-shot callback or pops the screen, and OnPop restores the
 * currency overlay and audio snapshot, hides the VFX and stops the coroutines.
 */
using UnityEngine;
using System.Collections;
using TalviNia;
using PathologicalGames;
using TalviNia.Tags;
using UnityEngine.Audio;
using online.common.services.photon;
using Lornetro;

public partial class CharacterPresentationScreen : BlackcombScreen
{
    public PlayAudioSource characterAppearAudio;
    public AudioMixerSnapshot characterAppearMusicSnap;
    public float characterAppearSnapTransitionTime;

    private VisualObjectsCreator objectsCreator;
    private GameObject characterModel;
    private Animator characterAnimator;
    private GameLoader gameLoader;

    [RagTag("CharacterContainer")]
    private Transform container;
    [RagTag("CutSceneManager")]
    private CutSceneManager csManager;
    [RagTag("BlackShaderManager")]
    private BlackShaderManager shaderManager;
    [RagTag("SecondaryCamera")]
    private Camera secondaryCamera;

    [RagTag("PlayerBasicInfo")]
    private PlayerBasicInfo playerBasicInfo;
    [RagTag("CharacterStats")]
    private CharacterStatsPanel characterStats;
    [RagTag("Skip_Button")]
    private GameObject skipButton;
    [RagTag("VFXSwitchCommon")]
    private GameObject vfxSwitchCommon;
    [RagTag("VFXSwitchRare")]
    private GameObject vfxSwitchRare;

    [RagTag("Flash_Sprite")]
    private UISprite flashSprite;
    [RagTag("Flash_Sprite")]
    private TweenAlpha tweenAlpha;
    [RagTag("Ok_Btn")]
    private GameObject okButton;
    [SerializeField] private CompoundTween characterStatsDisplay;

    private System.Action okAction;
    private CharacterViewModel cModel;
    private bool isRareDrop;
    private GameObject vfxTrigger;
    /// <summary>
    /// Set only by the tween's finish callback registered in Start: true when a fade ends with the
    /// flash alpha above zero.
    /// </summary>
    public bool IsFlashing { get; private set; }
    public bool IsBlockingView { get; private set; }

    [ContextMenu("TestScreen")]
    public void TestScreen()
    {
        // Passing null makes InitializeScreen substitute its default view model.
        InitializeScreen(null, CharacterPresentationScreen.Type.EVOLUTION);
    }

    void Start()
    {
        tweenAlpha.onFinished.Add(new EventDelegate(() => { IsFlashing = flashSprite.alpha == 0 ? false : true; }));
    }

    public void InitializeScreen(CharacterViewModel cModel, CharacterPresentationScreen.Type screenType, bool rareDrop = false)
    {
        gameLoader = BlackcombServiceLocator.Get<GameLoader>();
        isRareDrop = rareDrop;

        // The creator is built once and reused across repeated initializations.
        if (objectsCreator == null)
        {
            objectsCreator = new VisualObjectsCreator();
        }

        csManager.Initialize();
        this.cModel = cModel;
        this.screenType = screenType;
        // A null model is replaced so the display sequence always has data for the panels and the
        // model load.
        if (this.cModel == null)
        {
            this.cModel = new CharacterViewModel(30000000);
        }
    }

    void OnEnable()
    {
        // The sequence restarts on every enable, so InitializeScreen must be called before the
        // object is enabled.
        StartCoroutine(DisplaySequence());
    }

    IEnumerator DisplaySequence()
    {
        // Removes the model left from a previous showing before a new one is built.
        if (characterModel != null)
        {
            Destroy(characterModel);
        }

        while (ScreenManager.Instance.IsAnyScreenTransitioning() || !PoolManager.Pools.ContainsKey("CharacterPool"))
        {
            yield return null;
        }

        if (characterAppearMusicSnap != null)
        {
            Singleton<AudioManager>.Instance.SetTemporarySnap(characterAppearMusicSnap, characterAppearSnapTransitionTime);
        }
        DisplayCutScene(cModel);
        playerBasicInfo.Configure(cModel);
        characterStats.Configure(cModel);

        // characterAnimator is assigned at the end of LoadCharacterModel, so PlayVFX can only run
        // after this completes.
        yield return StartCoroutine(LoadCharacterModel());

        // The flash fades only when the cut scene ends (EndFlash), so this holds the stats and VFX
        // back until the alpha drops to 0.75 or below.
        while (flashSprite.alpha > 0.75f)
        {
            yield return null;
        }

        characterStatsDisplay.PlayForward();

        if(characterAppearAudio != null)
        {
            characterAppearAudio.TriggerAudio();
        }
        yield return StartCoroutine(PlayVFX());
        // Restored here when the sequence completes; OnPop also restores it if the screen closes
        // earlier.
        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();
    }

    IEnumerator PlayVFX()
    {
        // Rare drops use the rare VFX object and others the common one; the choice is kept so
        // OnPop can switch it off.
        vfxTrigger = isRareDrop ? vfxSwitchRare : vfxSwitchCommon;
        vfxTrigger.SafeSetActive(true);
        characterAnimator.SetTrigger("PlayVFX");
        // The VFX stays active for three seconds before the tutorial event is sent and the VFX is
        // hidden.
        yield return new WaitForSeconds(3f);
        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(OnlinePhotonConstants.TE_CHARACTER_EVOLUTION);
        vfxTrigger.SafeSetActive(false);
    }

    IEnumerator LoadCharacterModel()
    {
        // Load CharacterScriptableObject for UI
        gameLoader.RequestCharacterScriptableObjectForUI(cModel);
        // Instantiate visual model from CharacterScriptableObject
        characterModel = objectsCreator.CreateModel(cModel.Model);
        characterModel.transform.parent = container;
        // Only the root object's layer is changed here.
        characterModel.layer = LayerMask.NameToLayer("UI3D");
        characterModel.transform.localPosition = Vector3.zero;
        characterModel.AddComponent<ForceLocalPosition>();

        if(shaderManager != null)
        {
            shaderManager.Initialize();
            shaderManager.AddMaterials(characterModel);
            // Both the model's materials and this screen's own materials are registered with the
            // shader manager.
            shaderManager.AddMaterials(gameObject);
        }

        yield return null;
        characterModel.UpdateShaders();
        characterAnimator = characterModel.GetComponent<Animator>();
    }

    private void DisplayCutScene(CharacterViewModel cModel)
    {
        // ACQUISITION uses the "new" title and subtitle keys; any other type, such as EVOLUTION,
        // uses the evolution keys.
        string titleKey = screenType == Type.ACQUISITION ?
            OnlinePhotonConstants.CHAR_NEW_TITLE : OnlinePhotonConstants.CHAR_EVO_TITLE;
        string subKey = screenType == Type.ACQUISITION ?
            OnlinePhotonConstants.CHAR_NEW_SUB : OnlinePhotonConstants.CHAR_EVO_SUB;

        csManager.FinishProcessing(true);
        CutScene cScene = CutSceneFactory.CharacterPresentation(LocManager.Instance.GetLocString(titleKey), LocManager.Instance.GetLocString(subKey), cModel, csManager.transform);
        // Fading the flash after the cut scene ends is what releases the alpha wait in
        // DisplaySequence.
        cScene.AddAfterEndCoroutines(EndFlash());
        csManager.EnqueueCutSceneElement(cScene);
    }

    IEnumerator EndFlash()
    {
        // When this tween finishes, it fires the IsFlashing callback added in Start.
        tweenAlpha.PlayForward();
        yield return null;
    }

    public void SetOkAction(System.Action action)
    {
        okAction = action;
    }

    [RagTagButton("Ok_Btn")]
    public void OnOkButton()
    {
        // The callback is cleared after one use, so a second press pops the screen instead.
        if(okAction != null)
        {
            okAction();
            okAction = null;
        }
        else
        {
            ScreenManager.Instance.PopScreen();
        }
    }

    public override void OnPush()
    {
        ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
        base.OnPush();
    }

    public override void OnPop()
    {
        CurrencyOverlayScreen currencyOverlay = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();

        // Shows the overlay again only if it isn't already pushed, pairing with the hide in
        // OnPush.
        if(currencyOverlay == null || !currencyOverlay.IsPushed)
        {
            ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
        }

        base.OnPop();
        csManager.Unregister();
        if(vfxTrigger != null && vfxTrigger.activeSelf)
        {
            vfxTrigger.SetActive(false);
        }

        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();

        // Stops a sequence that was cut short so it cannot create a model or start the VFX after
        // the screen is gone.
        StopAllCoroutines();
    }
}

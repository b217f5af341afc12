/*
 * Shows a loading screen during a scene change. On push it restarts a timer, opens a fresh asset
 * airlock and picks a loading-screen definition from one of four sources: one handed in
 * beforehand, one named by the transitioner's settings, a quest-specific match, or the next entry
 * of a shuffled list of unlocked definitions. The chosen definition drives the tip text, an
 * optional character card with name and stars, and a texture fetched through the airlock, while
 * low-memory devices get only a tip. On pop the timer stops, a load-time event is sent when
 * gameplay comes next, and the airlock is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Lornetro;
using Lornetro.Events;
using TalviNia;
using TalviNia.Tags;
using static JalleMex.ResourceLoader;

public class SceneLoadingScreen : UIScreen
{
    /// <summary>
    /// Measures how long this screen stays up; it is reset and restarted on every push and stopped
    /// on pop.
    /// </summary>
    private readonly Stopwatch timer = new Stopwatch();

    [RagTag("LoadingTip_Text")]
    private UILabel loadingTip = null;

    [RagTag("Character_Image")]
    private UITexture characterImage = null;

    [RagTag("Image")]
    private UITexture image = null;

    [RagTag("CharacterName")]
    private UILabel CharacterName = null;

    [RagTag("Stars_Panel")]
    protected UIGrid starsGrid = null;

    [RagTag("CharacterCard")]
    protected GameObject characterCard = null;

    /// <summary>
    /// True when the chosen definition has a positive item_id. It is set by SetCharacterModel and
    /// again in BeginLoadImage, and OnLoadedTexture reads it to choose which texture widget and
    /// card to show.
    /// </summary>
    bool isShowingCharacter = false;

    /// <summary>
    /// One object per star level; SetStars activates the first StarLevel entries and hides the
    /// rest.
    /// </summary>
    [SerializeField]
    private GameObject[] stars;

    bool wasShowingCurrencyOverlay = false;

    protected SimLoadingScreenDataDefinition simDefinition = null;

    // This is set by some other parts of the app before we ever kick in (i.e. the task list in onboarding).
    protected SimLoadingScreenDataDefinition initSimDefinition = null;

    /// <summary>
    /// Prefix joined with the definition's image name to build the key passed to the airlock.
    /// </summary>
    private const string TEXTURE_PATH = "Assets/Resources/UI/Graphics/LoadingScreen_AssetBundle/";

    /// <summary>
    /// Built only when a definition names a character; SetCharacterName and SetStars treat null as
    /// no character.
    /// </summary>
    protected ItemViewModel model = null;

    /// <summary>
    /// Shuffled unlocked definitions, null until the first BuildNewList; it is kept between pushes
    /// of the same instance so screens cycle instead of repeating.
    /// </summary>
    protected List<SimLoadingScreenDataDefinition> list = null;
    /// <summary>
    /// Position in list of the next definition to show.
    /// </summary>
    protected int listIndex = 0;
    private SceneTransitioner.TransitionInfo transitionInfo = null;

    #region Loading Air Lock
    /// <summary>
    /// Created in OnPush and disposed in OnPop or before the next push, so the assets fetched for
    /// one showing belong to that showing.
    /// </summary>
    private LoadingAirLock loadingAirLock = null;
    private const string SCENELOADINGSCREEN_LOADER_AIRLOCK_NAME = "SceneLoadingScreen";
    #endregion Loading Air Lock

    /// <summary>
    /// Read by the quest checks during the next Init, which then clears it, so it affects one
    /// showing only.
    /// </summary>
    public void SetTransitionInfo(SceneTransitioner.TransitionInfo transitionInfo)
    {
        this.transitionInfo = transitionInfo;
    }

    public void SetInitSimDefinition(SimLoadingScreenDataDefinition simDefinition)
    {
        initSimDefinition = simDefinition;
    }

    /// <summary>
    /// The order matters: the definition is chosen first because every later step reads
    /// simDefinition, and SetCharacterName and SetStars depend on the model that SetCharacterModel
    /// builds.
    /// </summary>
    private void Init()
    {
        SceneTransitioner.LoadingScreenSettings nextScreen = SceneTransitioner.Instance.NextLoadingScreenSettings;
        // On low-memory devices no definition, character or image is loaded; only a tip is set,
        // taken from the settings or picked at random.
        if (DeviceQualityManager.Instance.LowMemoryDevice() == false)
        {
            if (initSimDefinition == null)
            {
                 if(nextScreen != null)  // set the loadingscreen if specified for the level
                {
                    // use the DataManager to find the definition
                    SetNextScreenDataDef(nextScreen);
                }
                else
                {
                    ChooseNextScreenDataDef();
                }
            }
            else
            {
                simDefinition = initSimDefinition;
                initSimDefinition = null;
            }

            SetTip();
            SetCharacterModel();
            SetCharacterName();
            SetStars();

            BeginLoadImage();
        }
        else
        {            
            // With null settings this picks a random numbered tip.
            SetTip(nextScreen);            
        }

        // Clearing both keeps a later push without new settings from reusing them, so it falls
        // back to the list.
        SceneTransitioner.Instance.NextLoadingScreenSettings = null;
        transitionInfo = null;
    }

    private void SetNextScreenDataDef(SceneTransitioner.LoadingScreenSettings nextScreen)
    {
        // A failed lookup is only reported. simDefinition stays null, so SetTip leaves the label
        // as it is and BeginLoadImage hides both images.
        simDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.LoadingScreenData, nextScreen.id) as SimLoadingScreenDataDefinition;
        if (null == simDefinition)
        {
            ExceptionMonitor.Report("SetNextScreenDefinition: Failed to lookup the sim definition for the nextScreen.id: " + nextScreen.id, 4);
        }
    }

    private void ChooseNextScreenDataDef()
    {
        // Receives the full definition list when HandleSpecificTransitionScreen has to load it, so
        // the builders can reuse it instead of fetching again; otherwise it stays null.
        List<SimLoadingScreenDataDefinition> onlyOne = null;
        // A quest-specific match sets simDefinition directly and leaves list and listIndex
        // untouched.
        if (HandleSpecificTransitionScreen(ref onlyOne))
        {
            return;
        }

        if(null == list)
        {
            BuildNewList(onlyOne);
        }
        else
        {
            // After the first build the list is only rebuilt on a QuestComplete transition,
            // because a finished quest can change which screens are unlocked.
            if (DidCompleteQuestForFirstTime())
            {
                BuildNewListAfterQuestCompletition(onlyOne);
            }
        }

        ChooseNextScreenFromList();
    }

    private bool DidCompleteQuestForFirstTime()
    {
        if(null == transitionInfo)
        {
            return false;
        }
        // This check ignores case, while HandleSpecificTransitionScreen compares transition types
        // case-sensitively.
        return string.Compare(transitionInfo.transitionType, "QuestComplete", StringComparison.OrdinalIgnoreCase) == 0;
    }


    private bool HandleSpecificTransitionScreen(ref List<SimLoadingScreenDataDefinition> simLoadingScreenList)
    {
        // no transition info -> no specific screen
        if (null == transitionInfo)
        {
            return false;
        }
        // Currently the following would handle the specific screen       

        bool need_new_specific_loading_screen = false;
        // Only these four transition types look for a quest-specific screen; string.Compare
        // without options is culture-sensitive and case-sensitive.
        if (string.Compare(transitionInfo.transitionType, "QuestComplete") == 0
                || string.Compare(transitionInfo.transitionType, "QuestSuccess") == 0
                || string.Compare(transitionInfo.transitionType, "QuestUnlockNew") == 0
                || string.Compare(transitionInfo.transitionType, "StoryComplete") == 0)
        {
            need_new_specific_loading_screen = true;
        }
        if (need_new_specific_loading_screen)
        {
            //The transition type was specific, now check the quest
            //Convert to list if not availible
            List<SimTunableObject> loadingScreenList = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LoadingScreenData, 1).Values);
            simLoadingScreenList = loadingScreenList.ConvertAll(i => i as SimLoadingScreenDataDefinition);
            foreach (SimLoadingScreenDataDefinition loadinfScreenDataDefinition in simLoadingScreenList)
            {
                // A definition is a candidate only when its requirement equals the transition type
                // exactly. For example, transition "QuestSuccess" with questId 12 matches
                // requirement "QuestSuccess" with questIdValues "5,12".
                if (0 != string.Compare(loadinfScreenDataDefinition.requirement, transitionInfo.transitionType))
                {
                    continue;
                }
                //extract all the questids from the definition questidvalues: null/empty string, single question id, or comma seperated question ids
                int[] questIds = ExtractQuestIds(loadinfScreenDataDefinition.questIdValues);

                // Definitions with no quest ids can never match a specific quest.
                if (null == questIds)
                {
                    continue;
                }
                //for each quest id in the list
                foreach (int definationQuestId in questIds)
                {
                    // The first match in the dictionary's enumeration order wins.
                    if (definationQuestId == transitionInfo.questId)
                    {
                        simDefinition = loadinfScreenDataDefinition;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Fetches the definitions if none were passed, then keeps those with item_id &gt; 0 or whose
    /// quest requirement is met. It replaces list only when that set differs from the current one.
    /// </summary>
    private void BuildNewListAfterQuestCompletition(List<SimLoadingScreenDataDefinition> simLoadingScreenList)
    {
        // Set simLoadingScreenList to the list of loading screens
        // Go through the quests part of the simLoadingScreenList
        //   keep the loadingScreens that the player has or is about to complete
        // if that list is longer than the saved list
        // 2     create the new list
        // 3     Set the index to 0
        // 4     reset the font
        // set loading screen from the new list
        // set font


        // Set simLoadingScreenList to the list of loading screens
        if (null == simLoadingScreenList)
        {
            List<SimTunableObject> loadingScreenList = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LoadingScreenData, 1).Values);
            simLoadingScreenList = loadingScreenList.ConvertAll(i => i as SimLoadingScreenDataDefinition);
        }


        //filter to those that are unlocked for the player or will be unlocked after this level
        simLoadingScreenList = simLoadingScreenList.Where(i => i.item_id > 0 || IsQuestMeetsRequirements(i)).ToList();

        // Determine if the list of unlocked loading screens differs from previous list
        bool isListSame = true;

        // A different count always means the unlocked set changed.
        if (list.Count != simLoadingScreenList.Count)
        {
            isListSame = false;
        }
        else if (list.Count > simLoadingScreenList.Count)
        {
            isListSame = list.Except<SimLoadingScreenDataDefinition>(simLoadingScreenList).Count<SimLoadingScreenDataDefinition>() == 0;
        }
        else
        {
            // With equal counts, the sets count as the same when every new entry already appears
            // in the old list, using the definitions' default equality.
            isListSame = simLoadingScreenList.Except<SimLoadingScreenDataDefinition>(list).Count<SimLoadingScreenDataDefinition>() == 0;
        }
        if (false == isListSame)
        {
            // A changed set restarts at a fresh shuffle. An unchanged one keeps its position so
            // the current cycle is not restarted.
            list = simLoadingScreenList;
            if (null == list)
            {
                ExceptionMonitor.Report("SceneLoadingScreen.ChooseNextScreenDataDef: We should have a list of possible screens at this point.", 4);
                return;
            }
            list.Shuffle<SimLoadingScreenDataDefinition>();
            listIndex = 0;
        }
    }

    /// <summary>
    /// Uses the passed list or fetches all definitions, then keeps those with item_id &gt; 0, so
    /// character screens are always in, or whose quest requirement passes. The result is shuffled
    /// and starts at index 0.
    /// </summary>
    private void BuildNewList(List<SimLoadingScreenDataDefinition> simLoadingScreenList)
    {
        // Set simLoadingScreenList to the list of loading screens
        if (null == simLoadingScreenList)
        {
            List<SimTunableObject> loadingScreenList = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.LoadingScreenData, 1).Values);
            list = loadingScreenList.ConvertAll(i => i as SimLoadingScreenDataDefinition);
        }
        else
        {
            list = simLoadingScreenList;
        }

        // filter to those that are unlocked for the player
        list = list.Where(i => i.item_id > 0 || IsQuestMeetsRequirements(i)).ToList();
        if (null == list)
        {
            ExceptionMonitor.Report("SceneLoadingScreen.ChooseNextScreenDataDef: We should have a list of possible screens at this point.", 4);
            return;
        }
        list.Shuffle<SimLoadingScreenDataDefinition>();
        listIndex = 0;
    }

    /// <summary>
    /// Hands out entries in shuffled order. For example, with three entries it returns index 0, 1,
    /// then 2; index 3 reaches Count, so the list is reshuffled and the index returns to 0. Each
    /// entry therefore appears once per round. An empty or null list leaves simDefinition
    /// unchanged.
    /// </summary>
    private void ChooseNextScreenFromList()
    {
        // select the next screen
        if (null != list && list.Count > 0)
        {
            simDefinition = list[listIndex];
            listIndex++;

            if (listIndex >= list.Count)
            {
                list.Shuffle<SimLoadingScreenDataDefinition>();
                listIndex = 0;
            }
        }

    }

    private int[] ExtractQuestIds(string questIdValues)
    {
        //null/empty string
        if (string.IsNullOrEmpty(questIdValues) || questIdValues.Trim().Length == 0)
        {
            // Null, empty or whitespace-only values mean the definition has no quest ids.
            return null;
        }

        // Splits on the first character of the comma constant. int.Parse accepts surrounding
        // spaces, so "3, 7" gives {3, 7}, but a non-numeric piece throws FormatException.
        return Array.ConvertAll(questIdValues.Split(GARLETORConstants.COMMA[0]), int.Parse);
    }
    /// <summary>
    /// "Quest" shows a screen until any quest at or past the first id is cleared, and "QuestAfter"
    /// shows it from then on. "QuestInBetween" "10,20" shows it once some quest with id 10 or more
    /// is cleared but none with id 20 or more. Any other requirement returns false.
    /// </summary>
    private bool IsQuestMeetsRequirements(SimLoadingScreenDataDefinition simLoadingData)
    {
        // simLoadingData.requirement == quest
        // simLoadingData.requirement == 'QuestAfter' && simLoadingData.questIdValues == simQuestDefinition.id
        // simLoadingData.requirement == 'QuestInBetween' && simLoadingData.questIdValues == 'id1,id2' where simQuestDefinition.id = id1 && simQuestDefinition.id < id2
        int[] questIds = ExtractQuestIds(simLoadingData.questIdValues);
        if (null == questIds)
        {
            return false;
        }

        if (string.Compare(simLoadingData.requirement, "Quest", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return !IsCompletedQuestAfter(questIds[0]);
        }
        else if (string.Compare(simLoadingData.requirement, "QuestAfter", StringComparison.OrdinalIgnoreCase) == 0)
        {
            return IsCompletedQuestAfter(questIds[0]);
        }
        else if (string.Compare(simLoadingData.requirement, "QuestInBetween", StringComparison.OrdinalIgnoreCase) == 0)
        {
            if (questIds.Length < 2) // bad input
            {
                return false;
            }
            return IsCompletedQuestAfter(questIds[0]) && !IsCompletedQuestAfter(questIds[1]);
        }

        return false;

    }

    /// <summary>
    /// Scans every quest definition and returns true if any quest whose key is at least questId is
    /// cleared. For example, questId 10 with quests 3 and 12 cleared gives true because of 12.
    /// </summary>
    private bool IsCompletedQuestAfter(int questId)
    {
        Dictionary<int, SimTunableObject> questDictionary = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
        blackcomb.client.services.BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;

        foreach (var pair in questDictionary)
        {
            if (pair.Key >= questId)
            {
                if ((pair.Value as SimQuestDefinition).IsCleared(questClient))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void BeginLoadImage()
    {
        // Both textures are hidden first, so nothing from a previous showing appears, and they
        // stay hidden when no definition was chosen.
        characterImage.gameObject.SetActive(false);
        image.gameObject.SetActive(false);

        if (null != simDefinition)
        {
            isShowingCharacter = simDefinition.item_id > 0;

            // load texture
            string path = TEXTURE_PATH + simDefinition.image;
            // The asset is fetched from the airlock and handed straight to OnLoadedTexture within
            // this call.
            OnLoadedTexture(path, loadingAirLock.GetAsset(path));
        }
    }

    private void OnLoadedTexture(string path, UnityEngine.Object obj)
    {
        // Unity's overloaded equality reports a destroyed component as null, so this stops when
        // the screen no longer exists.
        if (this == null)
        {
            return;
        }

        if (characterImage == null)
        {
            ExceptionMonitor.Report("No character image.  Please find and fix any prefab errors", 4);
        }

        if (characterImage.gameObject == null)
        {
            ExceptionMonitor.Report("No character image game object.  Please find and fix any prefab errors", 4);
        }

        // Only one of the two widgets is shown: the character image together with its card, or the
        // plain image.
        characterImage.gameObject.SetActive(isShowingCharacter);

        characterCard.SetActive(isShowingCharacter);

        image.gameObject.SetActive(!isShowingCharacter);

        UITexture use = isShowingCharacter ? characterImage : image;
        // The as-cast gives null when the asset is not a texture.
        use.mainTexture = obj as Texture;

        // Both fitting components are optional; whichever are present receive the definition's
        // aspect ratio.
        UIFitTexture fit = use.GetComponent<UIFitTexture>();
        if (fit != null)
        {
            fit.SetTextureAspectRatio(simDefinition.aspectRatio);
        }

        UIFillTexture fill = use.GetComponent<UIFillTexture>();
        if (fill != null)
        {
            fill.SetTextureAspectRatio(simDefinition.aspectRatio);
        }

    }

    private void SetCharacterModel()
    {
        // Character data is looked up by the definition's item_id.
        if (null != simDefinition && simDefinition.item_id > 0)
        {
            SimItemDefinition def = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, simDefinition.item_id) as SimItemDefinition;

            model = new ItemViewModel(def);
            isShowingCharacter = true;
        }
        else
        {
            isShowingCharacter = false;
        }
    }

    /// <summary>
    /// When a definition exists, OnLoadedTexture later sets the card's visibility again from
    /// isShowingCharacter.
    /// </summary>
    private void SetCharacterName()
    {
        if (null != model)
        {
            CharacterName.text = model.Name;
            characterCard.SetActive(true);
        }
        else
        {
            characterCard.SetActive(false);
        }
    }

    /// <summary>
    /// Shows StarLevel stars, and a missing model counts as zero. For example, level 3 with five
    /// stars keeps indices 0 to 2 active, because 3 - 1 &lt; i holds only for i of 3 and 4. Level
    /// zero hides the whole grid.
    /// </summary>
    protected void SetStars()
    {
        long campPhotoCount = 0;
        if (null != model)
        {
            campPhotoCount = model.StarLevel;
        }
        if (null != starsGrid)
        {
            if (campPhotoCount == 0)
            {
                starsGrid.gameObject.SetActive(false);
            }
            else
            {
                starsGrid.gameObject.SetActive(true);

                for (int i = 0; i < stars.Length; i++)
                {
                    if (campPhotoCount - 1 < i)
                    {
                        NGUITools.SetActive(stars[i], false);
                    }
                    else
                    {
                        NGUITools.SetActive(stars[i], true);
                    }
                }

                starsGrid.enabled = true;

                // Due to UIGrid not repositioning the stack of NGUI widgets when flipping states
                // we need to explicitly reposition everything
                if (isActiveAndEnabled)
                {
                    // The coroutine is started only while the screen is active, since Unity cannot
                    // run coroutines on an inactive object.
                    StartCoroutine(RefreshStars());
                }                
            }
        }        
    }

    /// <summary>
    /// Waits until the end of the frame, then toggles each visible star off and on and marks its
    /// widget dirty so NGUI lays it out again.
    /// </summary>
    [DebuggerHidden]
    private IEnumerator RefreshStars()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i].gameObject.activeInHierarchy == true)
            {
                NGUITools.SetActive(stars[i], false);
                NGUITools.SetActive(stars[i], true);
                stars[i].GetComponent<UIWidget>().SetDirty();
            }
        }        
    }

    private void SetTip(SceneTransitioner.LoadingScreenSettings nextScreen)
    {
        string id = "";

        if (null == nextScreen)
        {
            // find out number
            int rangeStart;
            int rangeMax;
            GetTipStartRange(out rangeStart, out rangeMax);

            // The integer overload of Random.Range excludes its maximum. For example, with
            // NumLoadingTips 20 and nothing unlocked it picks 1 to 20, giving ids such as
            // "UI_LOADING_TIP_7_DESCRIPTION".
            int number = UnityEngine.Random.Range(rangeStart, rangeMax);
            id = "UI_LOADING_TIP_" + number.ToString() + "_DESCRIPTION";
        }
        else
        {
            id = nextScreen.locTipId;
        }
        loadingTip.text = TalviNia.LocManager.Instance.GetLocString(id);
    }

    /// <summary>
    /// A definition's own locId wins, an empty one falls back to a random tip, and with no
    /// definition the label is left unchanged.
    /// </summary>
    private void SetTip()
    {
        if (null != simDefinition)
        {
            if (string.IsNullOrEmpty(simDefinition.locId))
            {
                SetTip(null);
            }
            else
            {
                loadingTip.text = TalviNia.LocManager.Instance.GetLocString(simDefinition.locId);
            }
        }
    }

    /// <summary>
    /// By default the range is 1 through NumLoadingTips. The tier-2 unlock is checked first, in
    /// quests and then in stories, so it wins when both tiers are unlocked; it raises only the
    /// start. Tier 1 narrows the range to LoadingTips1Start up to, but not including,
    /// LoadingTips2Start.
    /// </summary>
    private void GetTipStartRange(out int rangeStart, out int rangeMax)
    {
        rangeStart = 1;
        rangeMax = GlobalVars.NumLoadingTips + 1;

        Dictionary<int, SimTunableObject> questMap = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
        Dictionary<int, SimTunableObject> storyMap = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.StoryQuest);

        if (questMap.ContainsKey(GlobalVars.LoadingTips2Unlock) && (questMap[GlobalVars.LoadingTips2Unlock] as SimQuestDefinition).IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
        {
            rangeStart = GlobalVars.LoadingTips2Start;
        }
        else if (storyMap.ContainsKey(GlobalVars.LoadingTips2Unlock) && (storyMap[GlobalVars.LoadingTips2Unlock] as SimStoryDefinition).IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
        {
            rangeStart = GlobalVars.LoadingTips2Start;
        }
        else if (questMap.ContainsKey(GlobalVars.LoadingTips1Unlock) && (questMap[GlobalVars.LoadingTips1Unlock] as SimQuestDefinition).IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
        {
            rangeStart = GlobalVars.LoadingTips1Start;
            rangeMax = GlobalVars.LoadingTips2Start;
        }
        else if (storyMap.ContainsKey(GlobalVars.LoadingTips1Unlock) && (storyMap[GlobalVars.LoadingTips1Unlock] as SimStoryDefinition).IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
        {
            rangeStart = GlobalVars.LoadingTips1Start;
            rangeMax = GlobalVars.LoadingTips2Start;
        }
    }

    public override void OnPush()
    {
        base.OnPush();

        AudioManager.Instance.StopMusic(true);

        timer.Reset();
        timer.Start();

        // An airlock left from a push that was never popped is disposed before it is replaced.
        if (null != loadingAirLock)
        {
            loadingAirLock.Dispose();
            loadingAirLock = null;
        }

        // The airlock must exist before Init, because BeginLoadImage reads the texture through it.
        loadingAirLock = new JalleMex.ResourceLoader.LoadingAirLock(SCENELOADINGSCREEN_LOADER_AIRLOCK_NAME);

        Init();
    }

    public override void OnPop()
    {
        base.OnPop();

        timer.Stop();

        // Load time is reported only when the next screen is GameplayScreen, in seconds.
        if (SceneTransitioner.Instance.ScreenToShow == typeof(GameplayScreen))
        {
            EventBus.Instance.Send(new LoadTimeEvent(LoadTimeType.Loading, timer.Elapsed.TotalSeconds));
        }

        // stop loading resources
        if (null != loadingAirLock)
        {
            // Disposing here stops any loading that was requested during this showing.
            loadingAirLock.Dispose();
            loadingAirLock = null;
        }
    }
}

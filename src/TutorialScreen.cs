/*
 * Drives the tutorial overlay: a text dialog, a nearly invisible tap blocker, swipe hints and a
 * highlight that tracks a target object. Pushing the screen turns off screen and game input and
 * popping it restores both, clearing any highlight each time. Dialogs are placed either at a local
 * point or against one side of another object's widget. CenterHighlight caches the target's widget
 * and collider, Update repositions the highlight from them every frame, and Unhighlight clears
 * that shared state. Taps and blocker clicks are forwarded to the tutorial manager.
 */
using UnityEngine;
using TalviNia.Tags;

public class TutorialScreen : UIScreen {

    #region Enums
    public enum SwipeDirection
    {
        Left,
        Right,
    }

    public enum AnchorToSide
    {
        Left,
        Right,
        Top,
        Bottom,
        Centre,
    }
    #endregion
	#region Public Methods
	#endregion
    #region Private Fields
    /// <summary>
    /// Black with an alpha of a single 8-bit step (1/255), so the blocker and its button states are
    /// almost invisible without being fully zero alpha.
    /// </summary>
    private static Color transparentBlockerColor = new Color(0f, 0f, 0f, 1f / 255f);
    #endregion
    #region Public Fields
    public const string SCREEN_NAME = "TutorialScreen";
    public TutorialDialog dialog;
    public GameObject blocker;
    public GameObject highlightedGameObject {get; private set;}
    public Vector3 highlightOffset { get; private set; }
    private UIWidget highlightedWidget = null;
    private BoxCollider highlightedCollider = null;
    public BlackcombTutorialManager tutorialManager;
    public GameObject highlight;
    public GameplayScreen gameplayScreen;
    public GameObject swipeHintLeft;
	public GameObject swipeHintRight;
    #endregion

    #region Static Methods
    /// <summary>
    /// Hides the base static reset: restores this class's static colour, then resets the base
    /// screen's statics.
    /// </summary>
    public static new void ResetStaticVariables()
    {
        transparentBlockerColor = new Color(0f, 0f, 0f, 1f / 255f);
        UIScreen.ResetStaticVariables();
    }
    #endregion

    #region Method Overrides
    public override void OnPush()
    {
        base.OnPush();
        // Clears any highlight left over from an earlier tutorial step before input is turned off.
        Unhighlight();
        ScreenManager.Instance.DisableInput();
        BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(false, true);
    }

    public override void OnPop()
    {
        base.OnPop();
        Unhighlight();
        ScreenManager.Instance.EnableInput();
        BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true, true);
    }

    public override void Initialize()
    {
        base.Initialize();
        // The dialog stays hidden until one of the SetupDialog overloads positions and activates
        // it.
        dialog.gameObject.SetActive(false);
    }

    #endregion


    /// <summary>
    /// Return whether or not the tutorial dialog is currently showing
    /// </summary>
    /// <returns></returns>
    public bool IsShowingDialog()
    {
        return dialog != null && dialog.gameObject.activeInHierarchy;
    }

	public void ShowSwipeHint(bool isEnabled, SwipeDirection direction)
	{
		// Looked up lazily on first use and cached; it can still be null afterwards, so the swipe
		// locks below are guarded.
		if(gameplayScreen == null)
		{	
			gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		}

		if(direction == SwipeDirection.Left && swipeHintLeft != null)
		{
			swipeHintLeft.gameObject.SetActive (isEnabled);
			if(gameplayScreen != null && isEnabled)
			{
				// Showing the left hint leaves only left swipes usable; hiding it unlocks both
				// directions.
				gameplayScreen.TimeShifter.lockLeftSwipes = false;
				gameplayScreen.TimeShifter.lockRightSwipes = true;
			}
			else if(gameplayScreen != null)
			{
				gameplayScreen.TimeShifter.lockRightSwipes = gameplayScreen.TimeShifter.lockLeftSwipes = false;
			}
		}
		else if(direction == SwipeDirection.Right && swipeHintRight != null)
		{
			swipeHintRight.gameObject.SetActive (isEnabled);

			if(gameplayScreen != null && isEnabled)
			{
				// Mirror of the left case: only right swipes stay usable while the right hint is
				// shown.
				gameplayScreen.TimeShifter.lockLeftSwipes = true;
				gameplayScreen.TimeShifter.lockRightSwipes = false;
			}
			else if(gameplayScreen != null)
			{
				gameplayScreen.TimeShifter.lockRightSwipes = gameplayScreen.TimeShifter.lockLeftSwipes = false;
			}
		}
		else
		{
			// Reached when the hint object for the requested direction is not assigned.
			GARLETORDebug.LogError("Key not found for " + swipeHintLeft + " or " + swipeHintRight);
		}
	}

    public void EnableBlocker(bool isEnabled, bool showOverlay = true)
    {
    }

    /// <summary>
    /// Set up the given dialog based on a position.
    /// If no position is given, it will go in the centre
    /// </summary>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <param name="pos"></param>
    public void SetupDialog(string text, int width = 0, Vector2 pos = default(Vector2))
    {
        // Hidden while it is rebuilt and shown again after SetText; pos is applied in the parent's
        // local space, so the default (0,0) puts the dialog at the parent's origin.
        dialog.gameObject.SetActive(false);
        dialog.backgroundSprite.pivot = UIWidget.Pivot.Center;

        // Resets the position of the backgroundsprite to the middle
        dialog.backgroundSprite.transform.position = dialog.transform.position;

        // Set the local position of the dialog to the offsets
        dialog.transform.localPosition = new Vector3(pos.x, pos.y, 0);

        dialog.SetText(text, width);
        dialog.gameObject.SetActive(true);
    }

    public void SetupDialog(string text, int width, GameObject anchorRelativeTo, AnchorToSide anchorTo, Vector2 offsets = default(Vector2))
    {
        dialog.gameObject.SetActive(false);

        // A missing widget is allowed: both half sizes become zero and the dialog sits on the
        // object's position plus offsets.
        UIWidget widget = anchorRelativeTo.GetComponent<UIWidget>();

        // Create the tutorialdialog at the top left
        dialog.transform.localPosition = Vector3.zero;
        // Zeroing these drops any placement left from an earlier call before the new anchor is
        // applied.
        dialog.label.transform.localPosition = Vector3.zero;
        dialog.backgroundSprite.transform.localPosition = Vector3.zero;
        
        // NGUI widget sizes are ints, so halving truncates: a 101-wide widget gives 50.
        float halfWidth = widget != null ? widget.width / 2 : 0;
        
        float halfHeight = widget != null ? widget.height / 2 : 0;

        // The pivot moves to the edge facing the anchor and the offset is pushed out by half the
        // widget size. Example: anchoring Left to a 200-wide widget with offsets.x of 10 gives a
        // right pivot and offsets.x of -90.
        switch(anchorTo)
        {
            case AnchorToSide.Left:                
                dialog.backgroundSprite.pivot = UIWidget.Pivot.Right;
                offsets.x -= halfWidth;
                break;

            case AnchorToSide.Right:
                dialog.backgroundSprite.pivot = UIWidget.Pivot.Left;
                offsets.x += halfWidth;
                break;
                
            case AnchorToSide.Top:
                dialog.backgroundSprite.pivot = UIWidget.Pivot.Bottom;
                offsets.y += halfHeight;                
                break;

            case AnchorToSide.Bottom:
                dialog.backgroundSprite.pivot = UIWidget.Pivot.Top;
                offsets.y -= halfHeight;
                break;

            case AnchorToSide.Centre:
                dialog.backgroundSprite.pivot = UIWidget.Pivot.Center;
                break;
        }

        // Resets the position of the backgroundsprite to the middle
        dialog.backgroundSprite.transform.position = anchorRelativeTo.transform.position;

        // Add the offsets from the anchored points (start from 0,0 and adds to the widget posiiton)
        dialog.backgroundSprite.transform.localPosition += new Vector3(offsets.x, offsets.y, 0);

        dialog.SetText(text, width);
        dialog.gameObject.SetActive(true);
    }

    public void ShowDialog(bool isShown)
    {
        dialog.gameObject.SetActive(isShown);
    }

    public void EnableTapButton(bool isEnabled)
    {
        // Every colour state is set to the nearly transparent colour so the tap area stays almost
        // invisible whether idle, hovered, pressed or disabled.
        blocker.SetActive(isEnabled);
        blocker.GetComponent<UISprite>().color = transparentBlockerColor;

        UIButton button = blocker.GetComponent<UIButton>();

        button.disabledColor = transparentBlockerColor;
        button.hover = transparentBlockerColor;
        button.pressed = transparentBlockerColor;
        button.defaultColor = transparentBlockerColor;
        // OnTapButtonClick is added to the click list on every call, including calls that disable
        // the blocker.
        EventDelegate.Add(button.onClick, OnTapButtonClick);
    }

    // A tap on the tap button is the tap the tutorial waits for.
    void OnTapButtonClick()
    {
        // The manager drops the event unless a tutorial is active, so taps between tutorials have
        // no effect.
        if(tutorialManager != null)
            tutorialManager.SendTutorialEvent(TutorialEvents.TAP);
    }

    /// <summary>
    /// Called when the highlight activeAppScreen needs to be moved to a
    /// spcific gameObject. Also allows you to add on some (optional parameters);
    /// specified by a child.
    /// </summary>
    /// <param name="highlightedGameObject"></param>
    public void CenterHighlight(GameObject highlightedGameObject, int offsetX = 0, int offsetY = 0)
    {
        this.highlightedGameObject = highlightedGameObject;
        // Widget and collider are looked up once here and reused by PositionHighlight on every
        // Update.
        highlightedWidget = highlightedGameObject.GetComponent<UIWidget>();
        highlightedCollider = highlightedGameObject.GetComponent<BoxCollider>();
        highlightOffset = new Vector3(offsetX, offsetY);
        highlight.SetActive(true);

        PositionHighlight();
    }

    void PositionHighlight()
    {
        Vector3 tempPosition = highlightedGameObject.transform.position;
        tempPosition.z = highlight.transform.position.z;
        Vector3 newPosition = highlight.transform.localPosition;
        if(highlightedWidget != null)
        {
            // drawingDimensions holds left, bottom, right, top in the widget's local space, so
            // this is its midpoint: (-50, -20, 50, 20) gives (0, 0), which TransformPoint then
            // turns into a world position.
            tempPosition.x = (highlightedWidget.drawingDimensions.z + highlightedWidget.drawingDimensions.x) * 0.5f;
            tempPosition.y = (highlightedWidget.drawingDimensions.w + highlightedWidget.drawingDimensions.y) * 0.5f;
            tempPosition = highlightedGameObject.transform.TransformPoint(tempPosition);
            highlight.transform.position = tempPosition;

            tempPosition = highlight.transform.localPosition + highlightOffset;
            highlight.transform.localPosition = tempPosition;

            tempPosition = highlight.transform.localPosition + highlightOffset;
        }
        else if (highlightedCollider != null && highlightedWidget != null)
        {
            tempPosition.x = highlightedCollider.bounds.center.x;
            tempPosition.y = highlightedCollider.bounds.center.y;
        }
        else
        {
            // Without a widget, the target's world position is projected from the battle camera,
            // or Camera.main when no camera manager exists, into the highlight's local space
            // through the tutorial camera.
            Camera theCam = null;
            // When the camera manager is enabled, 
            if (Lornetro.CameraManager.Instance != null)
            {
                theCam = Lornetro.CameraManager.Instance.mainBattleCam;
            }
            else
            {
                theCam = Camera.main;
            }
            
            newPosition = NGUIMath.WorldToLocalPoint(highlightedGameObject.transform.position, theCam, tutorialManager.tutorialCamera, highlight.transform);
            highlight.transform.localPosition = Vector3.zero;
            // The two-argument Vector3 constructor leaves z at 0 in the highlight's local space.
            tempPosition = new Vector3(newPosition.x + highlightOffset.x,
                                       newPosition.y + highlightOffset.y);
        }

        highlight.transform.localPosition = tempPosition;
    }

    void Update()
    {
        // Repositioning every frame keeps the highlight on targets that move while it is shown.
        if (highlightedGameObject != null && highlight.activeSelf)
        {
            PositionHighlight();
        }
    }

    /// <summary>
    /// Turns off the highlight object when called
    /// </summary>
    public void Unhighlight()
    {

        highlightedGameObject = null;
        highlightedWidget = null;
        highlightedCollider = null;
        highlight.SetActive(false);
    }

    /// <summary>
    /// Triggered when the blocker is hit on
    /// </summary>
    [RagTagButton("Blocker")]
    public void OnBlockerClick()
    {
        // Forwarded only when a manager is assigned; otherwise the click is ignored.
        if(tutorialManager != null)
            tutorialManager.OnBlockerClick();
    }
}

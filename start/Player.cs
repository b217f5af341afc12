using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	/// <summary>
	/// The player's side of the host: takes the player's commands from the input, one a line, each at the start of a
	/// frame while the game runs on the clock: taps reach the UI as NGUI's event camera sends them, touches and swipes
	/// are raised through EasyTouch as a finger raises them, and `show` prints what the screen shows (the renderer's
	/// plain stand-in).
	/// </summary>
	public static class Player
	{
		public const string Commands = "tap NAME [N] | drag NAME [N] onto TARGET | type NAME TEXT | set NAME VALUE | back | fingers N | touch [NAME] | swipe left|right|up|down | wait SECONDS | show | " + OtherPlayer.Commands + " | quit";

		/// <summary>Runs the game until the input ends, `quit`, or the game quits.</summary>
		public static void Play(TextReader input)
		{
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();
			int waitFrames = 0;
			while (!FrameLoop.QuitRequested)
			{
				string line;
				if (waitFrames > 0)
					waitFrames--;
				else if (lines.TryTake(out line))
					waitFrames = Do(line.Trim());
				else if (lines.IsCompleted)
					break;
				if (!FrameLoop.QuitRequested)
					BootScene.Frame();
			}
		}

		// Carries out one command; the frames it asks the game to run before the next.
		private static int Do(string line)
		{
			if (line.Length == 0)
				return 0;
			Debug.Log("[start] > " + line);
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "tap":
						Tap(rest);
						return 0;
					case "drag":
						int onto = rest.IndexOf(" onto ", StringComparison.Ordinal);
						if (onto < 0)
							break;
						Drag(rest.Substring(0, onto).Trim(), rest.Substring(onto + 6).Trim());
						return 0;
					case "type":
						string[] field = rest.Split(' ', 2);
						TypeInto(field[0], field.Length > 1 ? field[1] : "");
						return 0;
					case "set":
						string[] choice = rest.Split(' ', 2);
						Set(choice[0], choice.Length > 1 ? choice[1] : "");
						return 0;
					case "fingers":
						// Fingers held on the screen for a frame (the debug console opens and closes with four).
						int count;
						if (!int.TryParse(rest, out count))
							break;
						Input.Touch(Enumerable.Repeat(new UnityEngine.Touch { position = new Vector2(Screen.width / 2f, Screen.height / 2f), phase = TouchPhase.Stationary }, count).ToArray());
						return 0;
					case "back":
						// The device's back key.
						Input.PressKey(KeyCode.Escape);
						return 0;
					case "touch":
						GameObject picked = rest.Length > 0 ? GameObject.Find(rest) : null;
						if (rest.Length > 0 && picked == null)
							Debug.Log("[start] no active object " + rest);
						else
							Touch(picked, Vector2.zero);
						return 0;
					case "swipe":
						int angle = Array.IndexOf(new[] { "right", "up", "left", "down" }, rest);
						if (angle < 0)
							break;
						Vector2 swipe = new Vector2(Mathf.Cos(angle * Mathf.PI / 2), Mathf.Sin(angle * Mathf.PI / 2)) * Screen.height / 3f;
						Touch(null, swipe);
						// The finger drags the lists it swipes over (NGUI's scroll views on the screens shown) along with it.
						foreach (UIScreen screen in Shown())
							foreach (UIScrollView view in screen.GetComponentsInChildren<UIScrollView>())
								view.MoveRelative(swipe);
						return 0;
					case "wait":
						float seconds;
						if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
							break;
						return (int)Math.Round(seconds / FrameLoop.FrameTime);
					case "show":
						Show();
						return 0;
					case "as":
						if (!OtherPlayer.Do(rest))
							break;
						return 0;
					case "quit":
						// The OS pauses the app before it ends it.
						FrameLoop.Pause(true);
						FrameLoop.Quit();
						return 0;
				}
			}
			catch (Exception e)
			{
				// The event system catches what a script throws, as the frame loop does.
				FrameLoop.Exceptions.Add(e);
				Debug.LogException(e);
				return 0;
			}
			Debug.Log("[start] commands: " + Commands);
			return 0;
		}

		// The screens the player sees and reaches, bottom to top: the overlays, and the stack's screens from the top down
		// to the first that has something to press (one with nothing, such as a blocking screen, covers nothing).
		private static List<UIScreen> Shown()
		{
			var shown = new List<UIScreen>();
			if (!Singleton<ScreenManager>.Exists)
				return shown;
			ScreenManager manager = ScreenManager.Instance;
			List<UIScreen> stack = manager.GetScreenStack();
			int bottom = stack.Count - 1;
			while (bottom > 0 && !HasControls(stack[bottom]))
				bottom--;
			for (int i = 0; i < manager.transform.childCount; i++)
			{
				UIScreen screen = manager.transform.GetChild(i).GetComponent<UIScreen>();
				if (screen != null && screen.IsPushed && screen.gameObject.activeInHierarchy && (screen.IsOverlay || stack.IndexOf(screen) >= bottom))
					shown.Add(screen);
			}
			return shown;
		}

		private static bool HasControls(UIScreen screen)
		{
			return screen.GetComponentsInChildren<UIButton>().Length + screen.GetComponentsInChildren<UIToggle>().Length + screen.GetComponentsInChildren<UIInput>().Length > 0;
		}

		// An object's name as the game's tags know it.
		private static string NameOf(Component component)
		{
			RagTag tag = component.GetComponent<RagTag>();
			return tag != null ? tag.m_Tag : component.name;
		}

		// The active component of that type and name on the screens shown, the topmost screen first; "NAME N" is the Nth
		// of several of that name, counted from the topmost screen.
		private static T Control<T>(string name) where T : Component
		{
			int space = name.LastIndexOf(' ');
			int nth;
			if (space > 0 && int.TryParse(name.Substring(space + 1), out nth) && nth > 0 && Control<T>(name, 1) == null)
				return Control<T>(name.Substring(0, space), nth);
			return Control<T>(name, 1);
		}

		private static T Control<T>(string name, int nth) where T : Component
		{
			List<UIScreen> shown = Shown();
			for (int i = shown.Count - 1; i >= 0; i--)
			{
				foreach (T control in shown[i].GetComponentsInChildren<T>())
				{
					if (NameOf(control) == name && --nth == 0)
						return control;
				}
			}
			return null;
		}

		// A tap on the button, toggle or other clickable object: pressed, released and clicked, as NGUI sends it.
		private static void Tap(string name)
		{
			Component target = (Component)Control<UIButton>(name) ?? (Component)Control<UIToggle>(name) ?? Control<Transform>(name);
			int drawn = GUI.Drawn.FindLastIndex(label => label.Value == name);
			if (target == null && drawn >= 0)
			{
				// A label the immediate-mode GUI drew (the debug console's buttons): a finger lifted from its middle.
				Rect area = GUI.Drawn[drawn].Key;
				Input.Touch(new UnityEngine.Touch { position = new Vector2(area.center.x, Screen.height - area.center.y), phase = TouchPhase.Ended });
				return;
			}
			// Else the clickable object that shows a label of that text (a list's element), else an object of the scene outside
			// the screens (a map's node), as the event camera hits it.
			target = target ?? Labelled(name) ?? Unblocked(GameObject.Find(name));
			Component touched = target;
			// A part with no handler of its own (a list element's group) passes the tap to the clickable object that holds it.
			while (target != null && target.transform.parent != null && !Array.Exists(target.GetComponents<MonoBehaviour>(), script => Messages.Has(script, "OnClick") || Messages.Has(script, "OnPress", 1)))
				target = target.transform.parent;
			if (target == null || !Array.Exists(target.GetComponents<MonoBehaviour>(), script => Messages.Has(script, "OnClick") || Messages.Has(script, "OnPress", 1)))
			{
				// A tap on a shown screen's part that nothing handles still reaches the listeners of every click (a screen
				// that goes on at a tap anywhere), as NGUI's event camera sends it.
				if (touched != null && UICamera.onClick != null)
				{
					UICamera.onClick(touched.gameObject);
					return;
				}
				Debug.Log("[start] no active button " + name + " on the screen");
				return;
			}
			UIButton button = target as UIButton;
			if (button != null && !button.isEnabled)
			{
				Debug.Log("[start] " + name + " is disabled");
				return;
			}
			GameObject go = target.gameObject;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			if (UICamera.onClick != null)
				UICamera.onClick(go);
		}

		// An object of the scene, unless it is part of a screen that is not shown (a screen over it takes the tap).
		private static Transform Unblocked(GameObject found)
		{
			UIScreen screen = found == null ? null : found.GetComponentInParent<UIScreen>();
			return found == null || (screen != null && !Shown().Contains(screen)) ? null : found.transform;
		}

		// The nearest clickable object above the active label of that text on the screens shown, the topmost first.
		private static Component Labelled(string text)
		{
			List<UIScreen> shown = Shown();
			for (int i = shown.Count - 1; i >= 0; i--)
			{
				foreach (UILabel label in shown[i].GetComponentsInChildren<UILabel>())
				{
					for (Transform t = label.transform; label.text == text && t != shown[i].transform; t = t.parent)
					{
						if (Array.Exists(t.GetComponents<MonoBehaviour>(), script => Messages.Has(script, "OnClick")))
							return t;
					}
				}
			}
			return null;
		}

		// A finger pressing the object, dragging it onto the target and letting go there, as NGUI's event camera sends it:
		// the target is under the finger when the drag ends, then it gets the drop.
		private static void Drag(string name, string target)
		{
			Transform dragged = Control<Transform>(name), surface = Control<Transform>(target);
			if (dragged == null || surface == null)
			{
				Debug.Log("[start] no active object " + (dragged == null ? name : target) + " on the screen");
				return;
			}
			GameObject go = dragged.gameObject;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
			UICamera.hoveredObject = surface.gameObject;
			go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			surface.gameObject.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
			UICamera.hoveredObject = null;
		}

		// Text typed into the input field, then sent with the keyboard's done key.
		private static void TypeInto(string name, string text)
		{
			UIInput input = Control<UIInput>(name);
			if (input == null)
			{
				Debug.Log("[start] no active input field " + name + " on the screen");
				return;
			}
			input.value = text;
			EventDelegate.Execute(input.onSubmit);
		}

		// A slider dragged to the value (0 to 1), or the choice of that text picked in a popup list.
		private static void Set(string name, string value)
		{
			UIProgressBar slider = Control<UIProgressBar>(name);
			UIPopupList list = Control<UIPopupList>(name);
			float amount;
			if (slider != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
				slider.value = amount;
			else if (list != null && list.items.Contains(value))
				list.value = value;
			else
				Debug.Log("[start] no active slider or list " + name + " with " + value);
		}

		// A finger down and up at the middle of the screen (on the object picked, if any), moving by the swipe if any.
		private static void Touch(GameObject picked, Vector2 swipe)
		{
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Gesture down = new Gesture { touchCount = 1, startPosition = middle, position = middle, pickObject = picked, deltaTime = FrameLoop.FrameTime };
			EasyTouch.RaiseEvent(EasyTouch.EvtType.On_TouchStart, down);
			EasyTouch.RaiseEvent(EasyTouch.EvtType.On_TouchDown, down);
			Gesture up = new Gesture { touchCount = 1, startPosition = middle, position = middle + swipe, deltaPosition = swipe, swipeVector = swipe,
				pickObject = picked, actionTime = 0.1f, deltaTime = FrameLoop.FrameTime };
			if (swipe != Vector2.zero)
			{
				EasyTouch.RaiseEvent(EasyTouch.EvtType.On_Swipe, up);
				EasyTouch.RaiseEvent(EasyTouch.EvtType.On_SwipeEnd, up);
			}
			EasyTouch.RaiseEvent(EasyTouch.EvtType.On_TouchUp, up);
		}

		// What the screen shows, as text: the screen stack and, for each screen shown, its active labels and controls.
		private static void Show()
		{
			if (GUI.Drawn.Count > 0)
				Debug.Log("[show] GUI\n" + string.Join("\n", GUI.Drawn.ConvertAll(label => "  label " + label.Value.Replace("\n", "\\n"))));
			if (!Singleton<ScreenManager>.Exists)
				return;
			Debug.Log("[show] stack: " + string.Join(" > ", ScreenManager.Instance.GetScreenStack().ConvertAll(s => s.name)));
			foreach (UIScreen screen in Shown())
			{
				Debug.Log("[show] " + screen.name + (screen.IsOverlay ? " (overlay)" : ""));
				foreach (Component part in screen.GetComponentsInChildren<Component>())
				{
					UILabel label = part as UILabel;
					UIButton button = part as UIButton;
					UIToggle toggle = part as UIToggle;
					UIInput input = part as UIInput;
					UIProgressBar slider = part as UIProgressBar;
					UIPopupList list = part as UIPopupList;
					if (label != null && label.enabled && label.text.Length > 0)
						Debug.Log("  label " + NameOf(label) + ": " + label.text.Replace("\n", "\\n"));
					else if (button != null)
						Debug.Log("  button " + NameOf(button) + (button.isEnabled ? "" : " (disabled)"));
					else if (toggle != null)
						Debug.Log("  toggle " + NameOf(toggle) + (toggle.value ? ": on" : ": off"));
					else if (input != null)
						Debug.Log("  input " + NameOf(input) + ": " + input.value);
					else if (part is PressAndHoldButton)
						Debug.Log("  button " + NameOf(part));
					else if (slider != null)
						Debug.Log("  slider " + NameOf(slider) + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
					else if (list != null)
						Debug.Log("  list " + NameOf(list) + ": " + list.value + " (" + string.Join(", ", list.items) + ")");
				}
			}
		}
	}
}

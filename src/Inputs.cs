/*
 * Polls Unity joystick buttons and axes each frame and hands the results to callbacks registered
 * per input phase. RegisterControl resolves a controller button or control into concrete key codes
 * or axis names through the playerbinds, keybinds and axisbinds tables. It then stores a listener
 * in a static list for that phase, and UnRegisterControl drops the listener once no callbacks
 * remain. Update runs the four button phases and then the two axis phases, unless SuspendThisFrame
 * asked it to skip the frame. The repeat phases count frames in a cooldown field, where -1000
 * marks an input that is not held.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Inputs : MonoBehaviour {

    public static bool useKeyboard = false;
    /// <summary>
    /// Frames still to skip. SuspendThisFrame sets it to 1, and Update counts it down instead of
    /// polling.
    /// </summary>
    static int suspend = 0;

    /// <summary>
    /// Cache of axis names keyed by player * 1000 + axis value, so each name string is built once.
    /// </summary>
    static Dictionary<int, string> lut = new Dictionary<int, string>();
    /// <summary>
    /// Maps a player's default joystick key code to every key code that counts as that button.
    /// InputMatrix seeds a missing entry with just the key itself.
    /// </summary>
    public static Dictionary<KeyCode, List<KeyCode>> keybinds = new Dictionary<KeyCode, List<KeyCode>>();
    /// <summary>
    /// Maps a player's default axis name to every axis name read for it. AxisMatrix seeds a missing
    /// entry with the axis plus any extras from AddOtherAxes.
    /// </summary>
    public static Dictionary<string, List<string>> axisbinds = new Dictionary<string, List<string>>();
    /// <summary>
    /// Remaps a requested player to the one whose inputs are polled. Unseen players are recorded as
    /// mapping to themselves, and a resolved player 0 means players 1 to 4 together.
    /// </summary>
    public static Dictionary<int, int> playerbinds = new Dictionary<int, int>();

    static List<InputListen> inputsToCheckButtonDown = new List<InputListen>();
    static List<InputListen> inputsToCheckButton = new List<InputListen>();
    static List<InputListen> inputsToCheckButtonUp = new List<InputListen>();
    static List<InputListen> inputsToCheckButtonRepeat = new List<InputListen>();
    static List<AxisListen> axisToCheckContinuous = new List<AxisListen>();
    static List<AxisListen> axisToCheckRepeat = new List<AxisListen>();
    /// <summary>
    /// Player of the listener that fired most recently, set just before its callbacks run.
    /// </summary>
    public static int lastInputFromPlayer = 0;
    public static int lastInputType = 0;
    /// <summary>
    /// Raised by CancelLastAxis during an axis callback and cleared by UpdateAxises once that
    /// listener's callbacks finish.
    /// </summary>
    static bool lastAxisCancelled = false;

    /// <summary>
    /// Unity numbers joystick keys in blocks of 20 per joystick after JoystickButton0, so player 1
    /// with button value 3 gives Joystick1Button3. Player 0 lands on the JoystickButton codes that
    /// match any joystick. The two mouse values are cast straight to KeyCode.
    /// </summary>
    public static KeyCode GetButtonKey(ControllerButton key, int player) {
        if (key == ControllerButton.MOUSE || key == ControllerButton.MOUSE2) {
            return (KeyCode)key;
        }
        return KeyCode.JoystickButton0 + player * 20 + (int)key;
    }

    /// <summary>
    /// Names look like "Joy2 Axis 5" for player 2 and axis value 5. They must exist in Unity's
    /// Input Manager for GetAxisRaw to read them.
    /// </summary>
    public static string GetAxisName(ControllerAxis axis, int player) {
        string mName;

        // Player 2 with axis 5 gives key 2005; keys stay distinct only while axis values are below
        // 1000.
        int idx = player * 1000 + (int)axis;
        if (!lut.TryGetValue(idx, out mName)) {
            mName = "Joy" + player + " Axis " + (int)axis;
            lut.Add(idx, mName);
        }
        return mName;
    }

    public static bool GetButton(ControllerButton button, int player) {
        return Input.GetKey(GetButtonKey(button, player));
    }

    public static bool GetButtonDown(ControllerButton button, int player) {
        return Input.GetKeyDown(GetButtonKey(button, player));
    }

    public static bool GetButtonUp(ControllerButton button, int player) {
        return Input.GetKeyUp(GetButtonKey(button, player));
    }

    public static float GetAxis(ControllerAxis axis, int player) {
        return Input.GetAxisRaw(GetAxisName(axis, player));
    }

    /// <summary>
    /// Returns the shared list for a button phase and null for any other phase.
    /// </summary>
    static List<InputListen> getInputsToCheck(InputPhase phase) {
        switch (phase)
        {
            case InputPhase.ButtonDown:
                return inputsToCheckButtonDown;
            case InputPhase.Button:
                return inputsToCheckButton;
            case InputPhase.ButtonUp:
                return inputsToCheckButtonUp;
            case InputPhase.ButtonRepeat:
                return inputsToCheckButtonRepeat;
        }
        return null;
    }

    /// <summary>
    /// When called from inside an axis callback, the listener being dispatched keeps its previous
    /// cooldown and lastValidInput, so that input does not count toward repeat timing.
    /// </summary>
    public static void CancelLastAxis() {
        lastAxisCancelled = true;
    }

    static List<AxisListen> getAxisToCheck(InputPhase phase) {
        switch (phase) {
            case InputPhase.AxisContinuous:
                return axisToCheckContinuous;
            case InputPhase.AxisRepeat:
                return axisToCheckRepeat;
        }
        return null;
    }

    void Update() {
        // Nothing is polled on a suspended frame, so presses and releases that Unity reports only
        // on that frame are not delivered.
        if (suspend>0) {
            suspend--;
            return;
        }
        UpdateControllers();
    }

    /// <summary>
    /// Every phase polls independently, so a key pressed this frame can fire ButtonDown, Button and
    /// ButtonRepeat listeners, in that order, within one Update.
    /// </summary>
    void UpdateControllers() {
        UpdateControllerPhase(InputPhase.ButtonDown);
        UpdateControllerPhase(InputPhase.Button);
        UpdateControllerPhase(InputPhase.ButtonUp);
        UpdateControllerPhase(InputPhase.ButtonRepeat);
        UpdateAxises(InputPhase.AxisContinuous);
        UpdateAxises(InputPhase.AxisRepeat);
    }

    void UpdateAxises(InputPhase phase) {
        List<AxisListen> mAxisToCheck = getAxisToCheck(phase);
        int i = mAxisToCheck.Count;
        while (i-- > 0) {
            AxisListen checkAxis = mAxisToCheck[i];
            bool canCall = false;
            Vector2 ip;
            // Triggers combine into one horizontal value: summed RT axes minus summed LT axes. For
            // example, RT 0.8 and LT 0.2 give x 0.6, which normalizes to 1.
            if (checkAxis.input == AxisedControl.Triggers) {
                float v1 = 0;
                float v2 = 0;
                int j = checkAxis.axis1.Count - 1;
                for (; j >= 0; j--) {
                    v1 += Input.GetAxisRaw(checkAxis.axis1[j]);
                }
                j = checkAxis.axis2.Count - 1;
                for (; j >= 0; j--) {
                    v2 += Input.GetAxisRaw(checkAxis.axis2[j]);
                }
                ip = new Vector2(v1 - v2, 0);
            } else if (checkAxis.input == AxisedControl.ShoulderButtons) {
                bool v1 = false;
                bool v2 = false;
                // Any one held key on a side is enough, so the scan stops at the first.
                int j = checkAxis.input1.Count - 1;
                for (; j >= 0; j--) {
                    if (Input.GetKey(checkAxis.input1[j])) {
                        v1 = true;
                        break;
                    }
                }
                j = checkAxis.input2.Count - 1;
                for (; j >= 0; j--) {
                    if (Input.GetKey(checkAxis.input2[j])) {
                        v2 = true;
                        break;
                    }
                }
                // As with the triggers, RB alone gives +1, LB alone gives -1, both or neither give 0.
                ip = new Vector2((v1 ? 1 : 0) - (v2 ? 1 : 0), 0);
            } else {
                // Sticks and D-pad add up every bound axis per component. For example, left stick
                // X 0.3 plus D-pad X 1 gives 1.3 before normalizing.
                float v1 = 0;
                float v2 = 0;
                for (int j = 0; j < checkAxis.axis1.Count; j++) {
                    v1 += Input.GetAxisRaw(checkAxis.axis1[j]);
                }
                for (int j = 0; j < checkAxis.axis2.Count; j++) {
                    v2 += Input.GetAxisRaw(checkAxis.axis2[j]);
                }
                ip = new Vector2(v1, v2);
            }

            // Normalize leaves a unit vector, or zero for a tiny one, so the .5 tests below only
            // tell input from no input and the analog strength is dropped.
            ip.Normalize();

            // Saved so that CancelLastAxis can undo this frame's cooldown change.
            int prevCD = checkAxis.cooldown;
			// Continuous listeners fire every frame, including with a zero vector when nothing is
			// pushed.
			if (phase == InputPhase.AxisContinuous) {
				canCall = true;
			} else {
				canCall = ip.sqrMagnitude > .5f;
				if (canCall) {
					// While held, a direction within about 84 degrees of the last delivered one
					// (dot above .1) counts down the cooldown. With repeatCooldown 10 it fires
					// every tenth frame. A direction turned further than that fires at once and
					// restarts the delay.
					if (checkAxis.lastInput.sqrMagnitude > .5f) {
                        if (Vector2.Dot(ip, checkAxis.lastValidInput)>.1f && --checkAxis.cooldown > 0) { //Can't be opposite other!
                            canCall = false;
                        } else {
                            checkAxis.cooldown = checkAxis.repeatCooldown;
                        }
					} else {
						// A fresh push from neutral fires at once and then waits
						// firstRepeatCooldown frames, 15 by default, before its first repeat.
						checkAxis.cooldown = checkAxis.firstRepeatCooldown;
					}
				} else {
					checkAxis.cooldown = -1000;
				}
            }

            // Recorded every frame, fired or not, so the next frame can tell a held direction from
            // a fresh push.
            checkAxis.lastInput = ip;
            if (canCall) {
                lastInputFromPlayer = checkAxis.player;
                List<Action<Vector2>> mActions = checkAxis.actions;
                int a = mActions.Count;
                while (a-- > 0) {
                    // Guards against callbacks that removed several listeners, as for buttons.
                    if (a < mActions.Count)
                        mActions[a](ip);
                }
                // lastValidInput changes only for deliveries that were not cancelled.
                if (!lastAxisCancelled)
                    checkAxis.lastValidInput = ip;
                else {
                    lastAxisCancelled = false;
                    checkAxis.cooldown = prevCD;
                }
            }
        }
    }

    /// <summary>
    /// Each listener scans its bound keys from last to first. The first key that satisfies the
    /// phase fires all its callbacks once and ends the scan, so two bound keys held together still
    /// fire once.
    /// </summary>
    void UpdateControllerPhase(InputPhase phase) {
        List<InputListen> mInputsToCheck = getInputsToCheck(phase);
		int i = mInputsToCheck.Count;
        while (i-- > 0) {
            InputListen checkInput = mInputsToCheck[i];

            int j = checkInput.realInput.Count;
            bool press = false;
            while (j-- > 0) {
                switch (phase) {
                    case InputPhase.ButtonDown:
                        press = Input.GetKeyDown(checkInput.realInput[j]);
                        break;
                    case InputPhase.ButtonRepeat:
                        press = Input.GetKey(checkInput.realInput[j]);
                        if (press) {
                            // From idle -1000 the first press decrements to -1001, which is not
                            // above 0, so it fires. Because -1001 is below -100, the delay becomes
                            // firstRepeatCooldown. After that delay counts down to 0, repeats use
                            // repeatCooldown.
                            if (--checkInput.cooldown>0) {
                                press = false;
                                // A held key still cooling down ends the search, as a press does.
                                j = 0;
                            } else {
                                checkInput.cooldown = checkInput.cooldown < -100 ? checkInput.firstRepeatCooldown : checkInput.repeatCooldown;
                            }
                        } else if (j == 0) {
                            // Released only when none of the listener's keys is held: a held one
                            // ends the loop before this.
                            checkInput.cooldown = -1000;
                        }
                        break;
                    case InputPhase.Button:
                        press = Input.GetKey(checkInput.realInput[j]);
                        break;
                    case InputPhase.ButtonUp:
                        press = Input.GetKeyUp(checkInput.realInput[j]);
                        break;
                }
                if (press) {
                    lastInputFromPlayer = checkInput.player;
                    List<Action> mActions = checkInput.actions;
                    int a = mActions.Count;
                    while (a-- > 0) {
                        // A callback may unregister listeners and shrink this list below a; such
                        // indexes are skipped instead of read out of range.
                        if (a < mActions.Count)
                            mActions[a]();
                    }
                    break;
                }
            }
        }
    }

    bool TrackTouch(TouchPhase phase) {
        if (Input.touchCount > 0) {
            int i = Input.touches.Length;
            while (i-- > 0) {
                Touch touch = Input.touches[i];
                if (touch.phase == phase) {
                    return true;
                }
            }
        }
        return false;
    }
    bool TrackTouches() {
        if (Input.touchCount > 0) {
            int i = Input.touches.Length;
            while (i-- > 0) {
                Touch touch = Input.touches[i];
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Keeps one listener per control and player in each phase's list, and later calls add
    /// callbacks to it. Each call still overwrites both repeat delays and resets the cooldown for
    /// every callback already there. Bindings are copied when the listener is created.
    /// </summary>
    public static void RegisterControl(InputPhase phase, AxisedControl input, int player, Action<Vector2> action, int firstRepeatCooldown = 15, int repeatCooldown = 10) {
        List<AxisListen> mAxisToCheck = getAxisToCheck(phase);
        AxisListen axisToCheck = null;
        int i = mAxisToCheck.Count;
        while (i-- >0) {
            if (mAxisToCheck[i].input == input && mAxisToCheck[i].player == player) {
                axisToCheck = mAxisToCheck[i];
                break;
            }
        }
        if (axisToCheck == null) {
            axisToCheck = new AxisListen { input = input, player = player };
            // input1 and input2 are filled only for ShoulderButtons, and axis1 and axis2 only for
            // the other controls, which is the pair UpdateAxises reads.
            switch (input) {
                case AxisedControl.LeftStick:
                    axisToCheck.axis1 = AxisMatrix(ControllerAxis.LX, player);
                    axisToCheck.axis2 = AxisMatrix(ControllerAxis.LY, player);
                    break;
                case AxisedControl.RightStick:
                    axisToCheck.axis1 = AxisMatrix(ControllerAxis.RX, player);
                    axisToCheck.axis2 = AxisMatrix(ControllerAxis.RY, player);
                    break;
                case AxisedControl.ShoulderButtons:
					axisToCheck.input1 = InputMatrix(ControllerButton.RB, player);
                    axisToCheck.input2 = InputMatrix(ControllerButton.LB, player);
                    break;
                case AxisedControl.Triggers:
                    axisToCheck.axis1 = AxisMatrix(ControllerAxis.RT, player);
					axisToCheck.axis2 = AxisMatrix(ControllerAxis.LT, player);
					break;
                case AxisedControl.DPad:
                    axisToCheck.axis1 = AxisMatrix(ControllerAxis.DX, player);
                    axisToCheck.axis2 = AxisMatrix(ControllerAxis.DY, player);
                    break;
            }
            mAxisToCheck.Add(axisToCheck);
        }
        axisToCheck.firstRepeatCooldown = firstRepeatCooldown;
        axisToCheck.repeatCooldown = repeatCooldown;
        axisToCheck.cooldown = -1000;
        axisToCheck.actions.Add(action);
    }

    /// <summary>
    /// Listeners are found by the player's default key code, which already encodes the player, so
    /// no separate player check is needed.
    /// </summary>
    public static void RegisterControl(InputPhase phase, ControllerButton button, int player, Action action, int firstRepeatCooldown = 15, int repeatCooldown = 10) {
        KeyCode checkInput = GetButtonKey(button, player);
        List<InputListen> mInputsToCheck = getInputsToCheck(phase);
        InputListen i2c = null;
		int i = mInputsToCheck.Count;
		while (i-- > 0)
		{
            if (mInputsToCheck[i].input == checkInput)
            {
                i2c = mInputsToCheck[i];
                break;
            }
        }
        if (i2c == null)
        {
            i2c = new InputListen { input = checkInput, player = player };
			i2c.realInput = InputMatrix(button, player);
            mInputsToCheck.Add(i2c);
        }
        i2c.firstRepeatCooldown = firstRepeatCooldown;
        i2c.repeatCooldown = repeatCooldown;
        i2c.cooldown = -1000;
        i2c.actions.Add(action);
	}
	/// <summary>
	/// Returns a fresh list of key codes for a button. A resolved player 0 gathers players 4, 3, 2
	/// and 1, each resolved again through playerbinds.
	/// </summary>
	static List<KeyCode> InputMatrix(ControllerButton button, int player) {
		List<KeyCode> listInputs = new List<KeyCode>();
		int realPlayer;
		if (!playerbinds.TryGetValue(player, out realPlayer)) {
			playerbinds.Add(player, player);
		} else {
			player = realPlayer;
		}
		if (player == 0) {
            int i = 5;
            while (--i > 0) {
                listInputs.AddRange(InputMatrix(button, i));
            }
			return listInputs;
		}
		List<KeyCode> checkKeys;
		KeyCode buttonCode = GetButtonKey(button, player);
		if (!keybinds.TryGetValue(buttonCode, out checkKeys)) {
			checkKeys = new List<KeyCode> { buttonCode };
			keybinds.Add(buttonCode, checkKeys);
		}
		listInputs.AddRange(checkKeys);
		return listInputs;
	}
	/// <summary>
	/// Same resolution as InputMatrix, but for axis names, and the list returned is a fresh copy.
	/// </summary>
	static List<string> AxisMatrix(ControllerAxis axis, int player) {
		List<string> listAxis = new List<string>();
		int realPlayer;
		if (!playerbinds.TryGetValue(player, out realPlayer)) {
			playerbinds.Add(player, player);
		} else {
			player = realPlayer;
		}
		if (player == 0) {
            int i = 5;
            while (--i > 0) {
                listAxis.AddRange(AxisMatrix(axis, i));
            }
			return listAxis;
		}
		List<string> checkAxis;
		string buttonCode = GetAxisName(axis, player);
		if (!axisbinds.TryGetValue(buttonCode, out checkAxis)) {
			checkAxis = new List<string> { buttonCode };
			axisbinds.Add(buttonCode, checkAxis);
            // Extras are added only when the entry is first created; an entry already in axisbinds
            // is used as it stands.
            AddOtherAxes(axis, player, checkAxis);
        }
        listAxis.AddRange(checkAxis);
        return listAxis;
    }

    /// <summary>
    /// Left stick X and Y also read D-pad X and Y, so left-stick listeners respond to the D-pad
    /// too.
    /// </summary>
    static void AddOtherAxes(ControllerAxis axis, int player, List<string> axes) {
        switch (axis) {
            case ControllerAxis.LX:
                axes.Add(GetAxisName(ControllerAxis.DX, player));
                break;
            case ControllerAxis.LY:
                axes.Add(GetAxisName(ControllerAxis.DY, player));
                break;
        }
    }
    /// <summary>
    /// Removing a callback that is absent changes nothing. A listener is taken out of the phase
    /// list once its last callback is gone.
    /// </summary>
    public static void UnRegisterControl(InputPhase phase, ControllerButton button, int player, Action action) {
        KeyCode checkInput = GetButtonKey(button, player);
        List<InputListen> mInputsToCheck = getInputsToCheck(phase);
        int i = mInputsToCheck.Count;
        while (i-- > 0)
        {
            if (mInputsToCheck[i].input == checkInput)
            {
                mInputsToCheck[i].actions.Remove(action);
                if (mInputsToCheck[i].actions.Count==0)
                {
                    mInputsToCheck.Remove(mInputsToCheck[i]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Found by control and player; the listener is dropped when its callback list empties.
    /// </summary>
    public static void UnRegisterControl(InputPhase phase, AxisedControl input, int player, Action<Vector2> action) {
        List<AxisListen> mAxisToCheck = getAxisToCheck(phase);
        int i = mAxisToCheck.Count;
        while (i-- > 0)
        {
            if (mAxisToCheck[i].input == input && mAxisToCheck[i].player == player)
            {
                mAxisToCheck[i].actions.Remove(action);
                if (mAxisToCheck[i].actions.Count == 0)
                {
                    mAxisToCheck.Remove(mAxisToCheck[i]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Sets rather than adds, so repeated calls still skip just one Update.
    /// </summary>
    public static void SuspendThisFrame() {
        suspend = 1;
    }
}

/// <summary>
/// Polling state for one axis-style control and player within one phase; cooldown counts frames as
/// in InputListen.
/// </summary>
public class AxisListen {
    public AxisedControl input;

    public List<KeyCode> input1;
    public List<KeyCode> input2;
    public List<string> axis1;
    public List<string> axis2;
    public int player;
    public int firstRepeatCooldown;
    public int repeatCooldown;
    /// <summary>
    /// Previous frame's normalized vector, used to tell a held direction from a fresh push.
    /// </summary>
    public Vector2 lastInput;
    /// <summary>
    /// Last vector delivered without cancellation, compared by dot product to choose between
    /// repeating and firing at once.
    /// </summary>
    internal Vector2 lastValidInput = new Vector2();
    public List<Action<Vector2>> actions = new List<Action<Vector2>>();
    public int cooldown = -1000;
}
/// <summary>
/// input is the player's default key code used to find the listener, and realInput holds the key
/// codes actually polled, as built by InputMatrix.
/// </summary>
public class InputListen {
    public KeyCode input;
    public int player;
    public int firstRepeatCooldown;
    public int repeatCooldown;
    internal List<KeyCode> realInput;
    public List<Action> actions = new List<Action>();
    /// <summary>
    /// Frames left before the next repeat; -1000 means not held, and any value below -100 makes the
    /// next press use firstRepeatCooldown.
    /// </summary>
    public int cooldown = -1000;
}

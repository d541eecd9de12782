/// <summary>
/// When a registered control fires: on press, while held, on release, on repeat, or for an axis.
/// </summary>
public enum InputPhase
{
	ButtonDown,
	Button,
	ButtonUp,
	ButtonRepeat,
	AxisContinuous,
	AxisRepeat,
	MouseDown = ButtonDown,
	MouseUp = ButtonUp,
	InUpdate = Button,
}

/// <summary>
/// Joystick button numbers; MOUSE and MOUSE2 are the key codes of the left and right mouse buttons.
/// </summary>
public enum ControllerButton
{
	A, B, X, Y, LB, RB, Back, Start, LS, RS,
	MOUSE = 323,
	MOUSE2 = 324,
	Mouse0 = MOUSE,
}

/// <summary>
/// Axis numbers in the "Joy&lt;player&gt; Axis &lt;n&gt;" names that Inputs builds.
/// </summary>
public enum ControllerAxis
{
	LX = 1,
	LY = 2,
	RX = 4,
	RY = 5,
	DX = 6,
	DY = 7,
	LT = 9,
	RT = 10,
}

/// <summary>
/// Controls read as a pair of values.
/// </summary>
public enum AxisedControl
{
	LeftStick,
	RightStick,
	ShoulderButtons,
	Triggers,
	DPad,
}

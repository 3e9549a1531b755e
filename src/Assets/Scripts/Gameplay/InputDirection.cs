// The direction of a swipe on Finn's touch zone.
public enum InputDirection {
	None,
	Up,
	Down,
	Left,
	Right,
	RightUp,
	LeftUp,
	RightDown,
	LeftDown
}

/// <summary>
/// The values up to Spread index GestureDetect's shapeColors, so their order must match it. The
/// book shapes after them name the "Glyph_" save events.
/// </summary>
public enum GestureShape {
	Unknown,
	None,
	Line,
	WindUpLine,
	PullBackLine,
	Tap,
	Circle,
	UpArrow,
	DownArrow,
	Pinch,
	PullBack,
	Spread,
	Illusion,
	Sequence,
	Time,
	Navigation
}

/// <summary>
/// Place of a target in a book Sequence glyph; BookManager compares the value with the stroke's
/// point index.
/// </summary>
public enum BookSequence {
	First = 0,
	Second,
	Third,
	Fourth
}

/// <summary>
/// Moments of a room change sent through ZoneManager.OnNodeChange: Exit when the old room is left,
/// Start when the move to the new room begins, Show once the new room is shown, End when the move
/// has finished.
/// </summary>
public enum NodeChange {
	Start,
	End,
	Show,
	Exit
}

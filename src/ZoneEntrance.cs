/// <summary>
/// Where the characters appear when a zone is entered through the entrance named id.
/// </summary>
public class ZoneEntrance : ZoneObject {
	public string id;
}

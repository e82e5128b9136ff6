/// <summary>
/// A gem that adds no behavior of its own to CharacterGem.
/// </summary>
public class Pearl : CharacterGem {

}

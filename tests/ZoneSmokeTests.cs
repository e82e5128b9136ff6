using Xunit;
public class ZoneSmokeTests : GameTest
{
    [Fact]
    public void BarnStarts()
    {
        EnterZone("Zone_Barn");
        Assert.NotNull(GM.C.Get(CharacterManager.Characters.Steven));
    }
}

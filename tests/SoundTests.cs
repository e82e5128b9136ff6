using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
    static void Title() { Scenes.RegisterAll(); Commands.Start("Title"); Commands.Wait(0.5f); }
    static void Click(string name) { Commands.Run("click " + name); }
    static AudioSource Src(string name) { return GameObject.Find(name).GetComponent<AudioSource>(); }
    static float Cutoff() { return GameObject.Find("Music Source").GetComponent<AudioLowPassFilter>().cutoffFrequency; }
    static float[] LoopVolumes() { return GM.C.Get(CharacterManager.Characters.Steven).GetComponents<AudioSource>().Select(s => s.volume).ToArray(); }

    // Music and sound switched off on the title stay off after a restart, in the zone's music, ambience and Steven's loops;
    // switched on again in the pause menu they apply to the playing sources.
    [Fact]
    public void VolumesAreKeptAcrossRestartsAndApplyToPlayingAndLoopingSources()
    {
        Title();
        Click("SettingsButton");
        Click("MusicButton");
        Click("SoundButton");
        Commands.Quit();
        Restart();

        EnterZone("Zone_Barn");
        Commands.Wait(1f);
        var music = Src("Music Source");
        Assert.Equal("BarnMusic", music.clip.name);
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal(new[] { 0f, 0f }, new[] { music.volume, Src("Ambient Source").volume });
        Assert.NotEmpty(LoopVolumes());
        Assert.All(LoopVolumes(), v => Assert.Equal(0f, v));

        Click("PauseButton");
        Click("MusicButton");
        Click("SoundButton");
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { music.volume, Src("Ambient Source").volume, Src("Effects Source").volume });
        Assert.All(LoopVolumes(), v => Assert.Equal(1f, v));
    }

    // The zone load's DOTween.KillAll used to kill the low-pass tween of a SoundManager made on the title: no muffling.
    [Fact]
    public void BookMufflesMusicInAZoneReachedFromTheTitle()
    {
        Title();
        Click("AgreeButton");
        Click("PlayButton");
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game && GM.SG.zone == "Zone_Barn"));
        Click("BookButton");
        Commands.Wait(1.5f);
        Assert.Equal(1400f, Cutoff(), 1);
        Click("BookButton");
        Commands.Wait(0.5f);
        Assert.Equal(22000f, Cutoff(), 1);
    }

    // A music player stops music and ambience when disabled; playing its clip again keeps the volume, a new clip fades in.
    [Fact]
    public void MusicStopsWithItsPlayerAndOnlyANewClipFadesIn()
    {
        EnterZone("Zone_Barn");
        Commands.Wait(1f);
        var player = Object.FindObjectOfType<MusicPlayer>();
        var music = Src("Music Source");
        player.enabled = false;
        Assert.False(music.isPlaying || Src("Ambient Source").isPlaying);
        player.enabled = true;
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume);
        player.enabled = false;
        player.music = Build.Clip("OtherMusic");
        player.enabled = true;
        Assert.Equal(0f, music.volume);
        Commands.Wait(0.6f);
        Assert.Equal(1f, music.volume);
        Assert.Equal("OtherMusic", music.clip.name);
    }
}

// The assets src loads with Resources that are not files: the sound library (blank clips), the dialog flowcharts and the
// dialog characters, registered with the engine stand-in.
using Fungus;
using UnityEngine;

public static class Assets
{
    public static void RegisterAll()
    {
        Build.Register("SoundLibrary", SoundLibrary());
        foreach (var name in new[] { "Steven", "Connie" }) Build.Register("DialogCharacters/" + name, DialogCharacter(name));
        Build.Register("Dialogs/Intro1", Intro1());
    }

    // Every clip field gets a blank clip named after it.
    public static SoundLibrarySpec SoundLibrary()
    {
        var lib = ScriptableObject.CreateInstance<SoundLibrarySpec>();
        lib.name = "SoundLibrary";
        foreach (var f in typeof(SoundLibrarySpec).GetFields()) {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(lib, Build.Clip(f.Name));
            else if (f.FieldType == typeof(AudioClip[])) f.SetValue(lib, Build.Clips(f.Name, 3));
        }
        return lib;
    }

    public static Character DialogCharacter(string name)
    {
        return Build.Prefab(name).AddComponent<Character>();
    }

    public static Flowchart Dialog(string name)
    {
        return Build.Prefab(name).AddComponent<Flowchart>();
    }

    // A conversation line added to the dialog's "Start" block, after what it holds already.
    public static Flowchart Line(Flowchart f, string text)
    {
        f.AddCommand<Conversation>("Start").ConversationText = text;
        return f;
    }

    // The new game's first dialog: a line, then a zone change to the barn (done when the dialog ends).
    public static Flowchart Intro1()
    {
        var f = Line(Dialog("Intro1"), "Narrator: (the intro dialog's text is not shipped)");
        var zc = f.AddCommand<ZoneChange>("Start");
        Build.Set(zc, "zoneName", "Zone_Barn");
        Build.Set(zc, "zoneEntranceName", "Default");
        return f;
    }
}

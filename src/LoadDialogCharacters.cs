/*
 * On Awake, instantiates the listed Fungus dialog characters from Resources as children of this
 * object and skips any that are already active.
 */
using UnityEngine;
using Fungus;
using System.Linq;

public class LoadDialogCharacters : MonoBehaviour
{

    public string[] characters;

    public void Awake()
    {
        foreach (string cname in characters) {
            // Matching is by object name, so a character already active under that name is not
            // loaded a second time.
            if (Character.ActiveCharacters.Any(activeCharacter => activeCharacter.name == cname)) {
                continue;
            }

            // Each character is loaded from "DialogCharacters/" plus its name. It is then renamed
            // to remove the "(Clone)" suffix so that later name checks match it.
            Character c = Instantiate(Resources.Load<Character>("DialogCharacters/" + cname));
            c.name = cname;
            c.transform.parent = transform;
        }
    }

}

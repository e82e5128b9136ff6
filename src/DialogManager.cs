/*
 * Runs one Fungus dialog at a time: ShowDialog instantiates the flowchart from Resources/Dialogs,
 * starts its Start block, stops the characters and switches to the Dialog state. LateUpdate ends
 * it once no blocks execute and no touch or left mouse press remains. DialogFinished then restores
 * play, spawns enemies queued through DialogEnemyCreated and runs the follow-ups flagged since
 * ShowDialog reset them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Fungus;

public class DialogManager : MonoBehaviour
{
    public static DialogManager Instance;

    /// <summary>
    /// When true at cleanup, the stop sound plays and it is cleared.
    /// </summary>
    public bool dialogConversation = false;
    Flowchart activeDialog;
    string activeDialogName;

    [HideInInspector] public bool zoneSwitchOnFinished = false;
    [HideInInspector] public bool openBookOnFinished = false;
    [HideInInspector] public bool showItemsOnFinished = false;
    [HideInInspector] public string showItem;

    bool simulateMouseTouch;

    List<Enemy> dialogEnemies = new List<Enemy>();

    public void Awake()
    {
        Instance = this;
    }

    public void ShowDialog(string dialogName, bool onlyShowOnce)
    {
        // A once-only dialog already marked played does nothing, leaving flags and state
        // untouched.
        if(onlyShowOnce && GM.SG.DialogPlayed(dialogName))
            return;

        if (GM.state == GM.GameState.Book)
        {
            ZoneUI.I.Book(); //Close the book if it was open
        }

        openBookOnFinished = false;
        zoneSwitchOnFinished = false;
		showItemsOnFinished = false;
		showItem = string.Empty;

        dialogEnemies.Clear();

        // Touch is mapped to mouse while the dialog runs; the previous setting is restored in
        // DialogFinished, or below when the dialog does nothing.
        simulateMouseTouch = Input.simulateMouseWithTouches;
        Input.simulateMouseWithTouches = true;

        var dialog = Instantiate(Resources.Load<Flowchart>("Dialogs/" + dialogName));
        dialogConversation = false;

        activeDialog = dialog;
        activeDialogName = dialogName;
        activeDialog.Reset(true, false);
        activeDialog.ExecuteBlock("Start");

        //If the dialog did nothing cleanup
        if(activeDialog.HasExecutingBlocks()){
            GM.C.StopAll();
            GM.state = GM.GameState.Dialog;
        }
        else{
            Input.simulateMouseWithTouches = simulateMouseTouch;
            DialogCleanup();
        }
    }

    public void LateUpdate()
    {
        // Finishing waits until every touch and the left mouse button are released.
        if(activeDialog != null && Input.touchCount == 0 && !Input.GetMouseButton(0) && !activeDialog.HasExecutingBlocks())
            DialogFinished();
    }
    public void DialogFinished(){
        //Handle game mechanics
        GM.SG.MarkDialogPlayed(activeDialogName);
        GM.C.ResumeAll();
        GM.C.ResetCamFollow();
        Input.simulateMouseWithTouches = simulateMouseTouch;
        //Clean up
        DialogCleanup();
        //Switch back to game mode
        GM.state = GM.GameState.Game;

        //Spawn enemies after dialogs
        foreach(var e in dialogEnemies)
        {
            e.Spawn();
        }

        if(zoneSwitchOnFinished){
            // Title is a scene, not a zone: nextZone is set back to the saved zone before it
            // loads.
            if(ZoneManager.nextZone == "Title")
            {
                ZoneManager.nextZone = GM.SG.zone;
                LoadingUI.Show();
                SceneManager.LoadScene("Title");
            }
            else
            StartCoroutine(ZoneSwitchRoutine());
        }
        else{
            // Saving is skipped on a zone switch.
            GM.SG.SaveToDisk();
        }
        if(showItemsOnFinished)
            StartCoroutine(ShowItemsAfterDelay(showItem));
        if(openBookOnFinished)
            StartCoroutine(OpenBookAfterDelay());
    }

    public void DialogEnemyCreated(Enemy e)
    {
        dialogEnemies.Add(e);
    }

    IEnumerator ZoneSwitchRoutine(){
        if(CharacterManager.teleport){
            GM.C.TeleportAll(false);
            yield return new WaitForSeconds(1.2f); //wait for teleport animation to finish
        }

        ZoneManager.ReloadZone();
    }

    IEnumerator ShowItemsAfterDelay(string item)
    {
        yield return new WaitForSeconds(0.5f);
        ZoneUI.I.Pause();
        PauseUI.I.ItemEffect(item);
    }

    IEnumerator OpenBookAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);
        ZoneUI.I.Book();
    }

    /// <summary>
    /// Destroys the flowchart and clears the active fields, so LateUpdate stops checking.
    /// </summary>
    void DialogCleanup(){
        if(GM.D.dialogConversation){
            GM.S.PlayEffectOnce(GM.S.Lib.dialogStop);
            GM.D.dialogConversation = false;
        }

        Destroy(activeDialog.gameObject);
        activeDialog = null;
        activeDialogName = null;
    }
}

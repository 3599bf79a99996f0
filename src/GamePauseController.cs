/*
 * Couples game pausing to MEC coroutines and the sibling PauseController, reachable through a
 * static instance set in Awake. Pause and Resume also flip the controller's flag, while AddSlots
 * and RemoveSlots register the slot folder with it.
 */
using MEC;
using EleckTek;
using EleckTek.PauseTypes;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PauseController))]
public class GamePauseController : MonoBehaviour {
    public static GamePauseController main;

    private PauseController Controller;
    /// <summary>
    /// Guards against pausing or resuming coroutines twice on repeated calls.
    /// </summary>
    private bool mPaused = false;


    void Awake() {
        // The last instance to wake becomes main.
        main = this;
        Controller = GetComponent<PauseController>();
    }

    public void Pause() {
        if (!mPaused)
            Timing.PauseCoroutines();
        mPaused = true;

        Controller.activatePause = true;
    }
    public void Resume() {
        if (mPaused)
            Timing.ResumeCoroutines();
        mPaused = false;

        Controller.activatePause = false;
    }


    public void AddSlots() {
        Controller.gameObjectAttributes.Add(new GameObjectAttributes() {
            gameObject = Slot.folder.gameObject,
            affects = GameObjectAttributes.PausingAffects.affectEveryone
        });
    }
    public void RemoveSlots() {
        // Removes only the first match, so calling AddSlots twice leaves one entry behind.
        var Attribute = Controller.gameObjectAttributes.Find(x => x.gameObject == Slot.folder.gameObject);

        if (Attribute != null)
            Controller.gameObjectAttributes.Remove(Attribute);
    }
}

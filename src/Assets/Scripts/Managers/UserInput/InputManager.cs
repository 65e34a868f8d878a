/*
 * Passes clicks and double clicks on world objects to PlayMaker state machines. When clicks are
 * enabled and the event came through the main camera, the NGUI hit point is written into a global
 * FSM Vector3, and every PlayMakerFSM on the hit transform gets an event. A static self reference,
 * set in Awake, backs the static EnableClicks switch.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// The last instance to run Awake wins; EnableClicks needs Awake to have run first.
    /// </summary>
    public static InputManager self;
    public bool DEBUG;

    PlayMakerFSM[] behaviours;

    public string FSMEventName = "CLICKED";
    public string FSMClickPointVariable = "ClickCoordinate";

    bool enableClicks = true;

    public static bool EnableClicks
    {
        get { return self.enableClicks; }
        set
        {
            self.Log((value ? "Enabled" : "Disabled") + " clicks");
            self.enableClicks = value;
        }
    }


    private void Awake()
    {
        self = this;
    }

    private void OnClick()
    {
        // Events from any UI camera other than Camera.main are ignored, and so are clicks that hit
        // no collider.
        if (enableClicks && UICamera.currentCamera == Camera.main)
        {
            RaycastHit hit = UICamera.lastHit;

            if (hit.collider != null)
            {
                //Setup click point variable in FSM
                HutongGames.PlayMaker.FsmVector3 clickPoint = HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmVector3(FSMClickPointVariable);
                if (clickPoint != null)
                {
                    clickPoint.Value = hit.point;
                }

                // Only FSMs on the hit transform itself receive the event, not those on its
                // parents or children.
                behaviours = hit.transform.GetComponents<PlayMakerFSM>();
                foreach (PlayMakerFSM playMakerFSM in behaviours)
                {
                    playMakerFSM.Fsm.Event(FSMEventName);
                }
            }
        }
        else
        {
            Log("Clicks are disabled");
        }

    }



    private void OnDoubleClick()
    {
        if (enableClicks && UICamera.currentCamera == Camera.main)
        {
            RaycastHit hit = UICamera.lastHit;

            if (hit.collider != null)
            {
                //Setup click point variable in FSM
                HutongGames.PlayMaker.FsmVector3 clickPoint = HutongGames.PlayMaker.FsmVariables.GlobalVariables.GetFsmVector3(FSMClickPointVariable);
                if (clickPoint != null)
                {
                    clickPoint.Value = hit.point;
                }

                behaviours = hit.transform.GetComponents<PlayMakerFSM>();
                foreach (PlayMakerFSM playMakerFSM in behaviours)
                {
                    // Unlike a single click, each FSM is started before the DOUBLE_CLICKED event
                    // is sent.
                    playMakerFSM.Fsm.Start();
                    playMakerFSM.Fsm.Event("DOUBLE_CLICKED");
                }
            }
        }
        else
        {
            Log("Double clicks are disabled");
        }
    }

    /// <summary>
    /// Messages appear only when DEBUG is ticked and the build is a debug build.
    /// </summary>
    private void Log(string msg)
    {
        if (DEBUG && Debug.isDebugBuild)
        {
            D.Log("InputManager : " + msg);
        }
    }

}

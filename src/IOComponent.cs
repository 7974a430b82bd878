/*
 * Wiring node in a signal network. Each node keeps at most one outgoing link (sendCurrent) and one
 * incoming link (receivedCurrent), and both ends must share a circuit colour. The sender's
 * LineRenderer draws the cable from its lrPoint, or its position, to the receiver's. ConnectIO
 * picks the direction from the two io roles, then SendConnect or ReceiveConnect rewires both ends
 * and drops any previous links. Signals pass synchronously along sendCurrent through
 * ReceivedSignal and SendSignal, and subclasses react by overriding Activate.
 */
using UnityEngine;

public class IOComponent : MonoBehaviour
{
    public enum IO { Input, Output, All }
    public enum WireCircuit { Blue, Red, Green, Yellow, Purple, Cyan }

    public IO io = IO.All;
    [HideInInspector]
    public LineRenderer lineRenderer;
    public WireCircuit circuit;
    public IOComponent sendCurrent;
    public IOComponent receivedCurrent;
    public Transform lrPoint;

    [Header("Trigger Setup")]
    public bool useTrigger = false;
    public bool isButton = false;
    public TriggerVolume triggerVolume;

    private void Awake() {
        // Needs a LineRenderer on the same GameObject; the cable stays hidden until a link is
        // made.
        lineRenderer = gameObject.GetComponent<LineRenderer>();
        // Unity's object-to-bool test is false for destroyed objects as well as null.
        if (lrPoint) {
            lineRenderer.SetPosition(0, lrPoint.position);
        } else {
            lineRenderer.SetPosition(0, transform.position);
        }

        lineRenderer.enabled = false;

        // Done in Awake so the link exists before TriggerVolume.Start reads isButton through it.
        if (useTrigger && triggerVolume) {
            triggerVolume.connection = this;
        }
    }

    /// <summary>
    /// Keeps the cable's ends on both nodes as they move; the far end is updated only while an
    /// outgoing link exists.
    /// </summary>
    public virtual void Update() {
        if (lrPoint) {
            lineRenderer.SetPosition(0, lrPoint.position);
        } else {
            lineRenderer.SetPosition(0, transform.position);
        }

        if (sendCurrent) {
            Debug.DrawLine(transform.position, sendCurrent.transform.position, Color.green);

            if (sendCurrent.lrPoint) {
                lineRenderer.SetPosition(1, sendCurrent.lrPoint.position);
            } else {
                lineRenderer.SetPosition(1, sendCurrent.transform.position);
            }
        }

        if (receivedCurrent) {
            // Raised 0.1 so the blue incoming debug line does not cover the green outgoing one.
            Debug.DrawLine(transform.position + (Vector3.up * 0.1f), receivedCurrent.transform.position + (Vector3.up * 0.1f), Color.blue);
        }
    }

    public void ConnectIO(IOComponent connection) {
        // Links form only between matching roles: Input takes from Output or All, and Output feeds
        // Input or All. All feeds Input or All and takes from Output. Input to Input and Output to
        // Output do nothing.
        if (circuit != connection.circuit) return;

        switch (io) {
            case IO.Input:
                if (connection.io == IO.All || connection.io == IO.Output) {
                    ReceiveConnect(connection);
                    Debug.Log("Connected " + gameObject.name + " to " + connection.gameObject.name);
                }
                break;
            case IO.Output:
                if (connection.io == IO.All || connection.io == IO.Input) {
                    SendConnect(connection);
                    Debug.Log("Connected " + gameObject.name + " to " + connection.gameObject.name);
                }
                break;
            case IO.All:
                if (connection.io == IO.Input || connection.io == IO.All) {
                    SendConnect(connection);
                    Debug.Log("Connected " + gameObject.name + " to " + connection.gameObject.name);
                } else if (connection.io == IO.Output) {
                    ReceiveConnect(connection);
                    Debug.Log("Connected " + gameObject.name + " to " + connection.gameObject.name);
                }
                break;
        }
    }

    void SendConnect(IOComponent connection) {
        // With no previous target, the null access throws after the cable is hidden, and the
        // exception is swallowed. Otherwise the old target also loses its back link.
        try { lineRenderer.enabled = false; sendCurrent.receivedCurrent = null; } catch {}
        sendCurrent = connection;

        // The node already feeding the target loses its outgoing link and its cable, since the
        // target can hold only one incoming link.
        try { connection.receivedCurrent.lineRenderer.enabled = false; connection.receivedCurrent.sendCurrent = null; } catch {}
        connection.receivedCurrent = this;

        lineRenderer.enabled = true;
        if (connection.lrPoint) {
            lineRenderer.SetPosition(1, connection.lrPoint.position);
        } else {
            lineRenderer.SetPosition(1, connection.transform.position);
        }
    }

    /// <summary>
    /// Mirror of SendConnect; the cable belongs to the sender, so the sender's cable is shown and
    /// this node only resets its own start point.
    /// </summary>
    void ReceiveConnect(IOComponent connection) {
        try { receivedCurrent.lineRenderer.enabled = false; receivedCurrent.sendCurrent = null; } catch {}
        receivedCurrent = connection;

        // The new sender leaves its old target, and its own cable is reused and shown; its far end
        // then follows this node in the sender's Update.
        try { connection.sendCurrent.receivedCurrent = null; } catch {}
        connection.sendCurrent = this;
        connection.lineRenderer.enabled = true;

        if (lrPoint) {
            lineRenderer.SetPosition(0, lrPoint.position);
        } else {
            lineRenderer.SetPosition(0, transform.position);
        }
    }

    /// <summary>
    /// Input nodes only act, Output nodes only forward, and All nodes act and then forward.
    /// </summary>
    public void ReceivedSignal() {
        Debug.Log(gameObject.name + " received a signal!");

        switch (io) {
            case IO.Input:
                Activate();
                break;
            case IO.Output:
            default:
                SendSignal();
                break;
            case IO.All:
                Activate();
                SendSignal();
                break;
        }
    }

    /// <summary>
    /// Without an outgoing link, the signal stops here.
    /// </summary>
    public void SendSignal() {
        if (sendCurrent) {
            Debug.Log("Sending Signal from " + gameObject.name + " to " + sendCurrent.gameObject.name);
            Debug.DrawRay(transform.position, -Vector3.right * 2, Color.red, 0.5f);
            sendCurrent.ReceivedSignal();
        }
    }

    /// <summary>
    /// The base version only draws a debug ray; subclasses call it before their own effect.
    /// </summary>
    public virtual void Activate() {
        Debug.DrawRay(transform.position, -Vector3.forward * 2, Color.yellow, 0.5f);
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A message of the driver in the tutorial: the panel to show, whether it hides by itself, and
/// after how many seconds.
/// </summary>
public class Drivermessenge
{
    public GameObject panel;
    public bool autoHide;
    public float time;

    public Drivermessenge(GameObject panel, bool autoHide, float time)
    {
        this.panel = panel;
        this.autoHide = autoHide;
        this.time = time;
    }
}

/// <summary>
/// Shows the tutorial's driver messages one at a time. A message with autoHide is hidden after
/// its time (in real seconds, so slow motion does not stretch it) and the next one shown; one
/// without stays until the next message arrives. Every hide raises OnHide. Lives on the "Driver"
/// prefab that GameSettings creates during the tutorial.
/// </summary>
public class Driver : MonoBehaviour
{
    private static Driver instance;
    public static Driver Instance { get { return instance; } }

    public Action OnHide;

    private Queue<Drivermessenge> queue = new Queue<Drivermessenge>();
    private Drivermessenge shown;
    private float hideTimer;

    void Awake()
    {
        instance = this;
    }

    public void SendDrivermessenge(Drivermessenge message)
    {
        queue.Enqueue(message);
        if (shown != null && !shown.autoHide)
        {
            Hide();
        }
        ShowNext();
    }

    void Update()
    {
        if (shown == null)
        {
            return;
        }
        // A message without autoHide gives way as soon as another one waits, also one that was
        // queued while an earlier message was up.
        bool done = shown.autoHide ? (hideTimer -= Time.unscaledDeltaTime) <= 0 : queue.Count > 0;
        if (done)
        {
            Hide();
            ShowNext();
        }
    }

    private void ShowNext()
    {
        // An OnHide handler may already have shown the next message.
        if (shown == null && queue.Count > 0)
        {
            shown = queue.Dequeue();
            shown.panel.SetActive(true);
            hideTimer = shown.time;
        }
    }

    private void Hide()
    {
        shown.panel.SetActive(false);
        shown = null;
        if (OnHide != null)
        {
            OnHide();
        }
    }

    /// <summary>
    /// Hides the shown message without raising OnHide and drops the waiting ones.
    /// </summary>
    public void Reset()
    {
        if (shown != null)
        {
            shown.panel.SetActive(false);
            shown = null;
        }
        queue.Clear();
    }
}

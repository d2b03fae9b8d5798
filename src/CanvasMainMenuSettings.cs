/*
 * Settings canvas that assigns the main camera to its Canvas before running the shared CanvasGame
 * setup.
 */
using UnityEngine;

public class CanvasMainMenuSettings : CanvasGame
{
    protected override void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
    }
}

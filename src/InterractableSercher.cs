/*
 * Turns trigger enter and exit events into callbacks that carry the IInterractable found on the
 * other collider; colliders without one are ignored. Callers subscribe through Init or through the
 * events directly.
 */
using UnityEngine;
using System;

public class InterractableSercher : MonoBehaviour
{

    #region events
    public event Action<IInterractable> OnObjectEnter;
    public event Action<IInterractable> OnObjectExit;
    #endregion
    #region api

    protected virtual void OnTriggerEnter(Collider trigger)
    {
        IInterractable inter = trigger.GetComponent<IInterractable>();

        if (inter == null) return;
        if (OnObjectEnter != null) OnObjectEnter(inter);
    }

    protected virtual void OnTriggerExit(Collider trigger)
    {
        IInterractable inter = trigger.GetComponent<IInterractable>();

        if (inter == null) return;

        if (OnObjectExit != null) OnObjectExit(inter);
    }

    /// <summary>
    /// Init adds handlers rather than replacing them, so calling it twice makes each handler run
    /// twice per event.
    /// </summary>
    public void Init(Action<IInterractable> OnEnter, Action<IInterractable> OnExit)
    {
        OnObjectEnter += OnEnter;
        OnObjectExit += OnExit;
    }
    #endregion


}

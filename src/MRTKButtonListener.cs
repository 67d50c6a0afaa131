/*
 * Adding and removing both go through Wire, which takes the UnityEvent operation as an argument,
 * so the two entry points always visit the same events in the same order: click, focus on, focus
 * off, touch start, touch end. The focus and touch receivers are looked up on the interactable
 * again for each handler. RemoveListener only undoes an AddListener when it is given equal
 * delegates, the same method on the same target, since UnityEvent removes a listener by delegate
 * equality.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine.Events;

/// <summary>
/// Adds handlers to, or removes them from, an interactable's click, focus on, focus off, touch
/// start and touch end events; a null handler leaves its event alone.
/// </summary>
public static class MRTKButtonListener
{
    public static void AddListener(Interactable interactable, UnityAction onClick, UnityAction onFocusOn,
        UnityAction onFocusOff, UnityAction onTouchStart, UnityAction onTouchEnd)
    {
        Wire(interactable, (unityEvent, call) => unityEvent.AddListener(call), onClick, onFocusOn, onFocusOff, onTouchStart, onTouchEnd);
    }

    public static void RemoveListener(Interactable interactable, UnityAction onClick, UnityAction onFocusOn,
        UnityAction onFocusOff, UnityAction onTouchStart, UnityAction onTouchEnd)
    {
        Wire(interactable, (unityEvent, call) => unityEvent.RemoveListener(call), onClick, onFocusOn, onFocusOff, onTouchStart, onTouchEnd);
    }

    private static void Wire(Interactable interactable, Action<UnityEvent, UnityAction> wire, UnityAction onClick,
        UnityAction onFocusOn, UnityAction onFocusOff, UnityAction onTouchStart, UnityAction onTouchEnd)
    {
        if (onClick != null)
        {
            wire(interactable.OnClick, onClick);
        }
        if (onFocusOn != null)
        {
            // A non-null focus handler needs the interactable to carry an
            // InteractableOnFocusReceiver, because GetReceiver gives null when it has none.
            wire(interactable.GetReceiver<InteractableOnFocusReceiver>().OnFocusOn, onFocusOn);
        }
        if (onFocusOff != null)
        {
            wire(interactable.GetReceiver<InteractableOnFocusReceiver>().OnFocusOff, onFocusOff);
        }
        if (onTouchStart != null)
        {
            // A touch handler likewise needs an InteractableOnTouchReceiver.
            wire(interactable.GetReceiver<InteractableOnTouchReceiver>().OnTouchStart, onTouchStart);
        }
        if (onTouchEnd != null)
        {
            wire(interactable.GetReceiver<InteractableOnTouchReceiver>().OnTouchEnd, onTouchEnd);
        }
    }
}

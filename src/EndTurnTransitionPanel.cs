/*
 * Drives the panel's Animator through its door transition and runs the onTransitionEnd callback
 * once, when the doors close or open, then clears it.
 */
using System;
using UnityEngine;

public class EndTurnTransitionPanel : MonoBehaviour
{
    private Animator animator;
    public Action onTransitionEnd;

    private void Awake()
    {
        // Every other method uses this Animator, so it must be on the same GameObject.
        animator = GetComponent<Animator>();
    }

    public void PlayTransition()
    {
        animator.SetTrigger("PlayAnimation");
    }

    public void OnDoorsClosed()
    {
        if (onTransitionEnd != null)
        {
            onTransitionEnd();
        }
        // Clearing makes the callback one-shot, so callers must assign it again for each
        // transition.
        onTransitionEnd = null;
    }

    public void CloseDoors()
    {
        animator.SetBool("Closed", true);
    }

    public void OpenDoors()
    {
        if (onTransitionEnd != null)
        {
            onTransitionEnd();
        }
        onTransitionEnd = null;

        // The callback runs before the "Closed" flag is cleared.
        animator.SetBool("Closed", false);
    }
}

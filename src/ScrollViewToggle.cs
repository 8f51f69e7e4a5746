using UnityEngine;
using UnityEngine.UI;

public class ScrollViewToggle : Toggle
{
    protected Animator animator;

    protected override void Awake()
    {
        // Cached once here, since Update drives this Animator every frame.
        animator = GetComponent<Animator>();
    }

    protected virtual void Update()
    {
        // A press takes priority over the on state, so holding a toggled-on control plays Pressed,
        // not Highlighted.
        if (IsPressed())
            animator.SetTrigger("Pressed");
        else if (isOn)
            animator.SetTrigger("Highlighted");
        else
            animator.SetTrigger("Normal");
    }
}

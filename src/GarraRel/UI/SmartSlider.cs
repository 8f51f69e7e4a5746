/*
 * Extends the UI slider so that releasing at 0.95 or above reports completion, while releasing
 * below it makes Update slide the value back to zero. A shared press count limits the custom down
 * and up events to the first press and the last release. Every Set also scrubs an optional
 * animator to match the value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GarraRel.UI
{
    public class SmartSlider : Slider
    {
        [SerializeField]
        private bool m_RevertPositionAfterCompletion = false;
        
        [SerializeField]
        private Animator m_Animator;

        /// <summary>
        /// Set on release and cleared on press or on reaching zero; while true, Update lowers the
        /// value every frame.
        /// </summary>
        private bool m_IsRevertingPosition;
        /// <summary>
        /// Counts the pointers currently held, so multi-touch raises onPointerDown and onPointerUp
        /// only once per gesture.
        /// </summary>
        private int touchCount = 0;

        public event Action<SmartSlider> OnDraggedToCompletion;
        public event Action<SmartSlider> onPointerDown;
        public event Action<SmartSlider> onPointerUp;

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            // Releasing at 95% or more counts as completion. Unless reverting is enabled, the
            // handle then stays where it was released; the release is counted either way.
            if(value >= 0.95f)
            {
                OnDraggedToCompletion?.Invoke(this);
                
               m_IsRevertingPosition = m_RevertPositionAfterCompletion;
            }
            else
            {
                m_IsRevertingPosition = true;
            }
            
            touchCount--;

            if (touchCount == 0)
                onPointerUp?.Invoke(this);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            m_IsRevertingPosition = false;

            if (touchCount == 0)
                onPointerDown?.Invoke(this);

            touchCount++;
        }

        private void OnApplicationPause(bool pause)
        {
            // Pausing mid-drag synthesizes a release so the completion or revert path runs, and
            // the count is then forced to zero.
            if (IsPressed())
                OnPointerUp(new PointerEventData(EventSystem.current));

            touchCount = 0;
        }
        
        private void Update()
        {
            if(m_IsRevertingPosition)
            {
                float position;
                // The assignment expression yields the computed value, so position can drop below
                // zero and end the revert. At 2 units per second, 0.9 reaches zero in about 0.45
                // s.
                position = value -= 2 * Time.deltaTime;
                
                if (position < 0f)
                {
                    position = 0f;
                    m_IsRevertingPosition = false;
                }
                            
                Set(position, true);
            }

            // Disabling while pressed gets the same synthetic release and count reset as pausing.
            if(interactable == false && IsPressed())
            {
                OnPointerUp(new PointerEventData(EventSystem.current));
                touchCount = 0;
            }

        }

        protected override void Set(float input, bool sendCallback)
        {
            base.Set(input, sendCallback);

            if (m_Animator != null)
            {
                // Speed zero freezes the animator, so the pose follows only the slider value,
                // which is used as normalized time with negatives clamped to 0.
                m_Animator.speed = 0f;
                
                AnimatorStateInfo currentState = m_Animator.GetCurrentAnimatorStateInfo(0);
                
                m_Animator.Play(currentState.shortNameHash, 0, input >= 0 ? input : 0);
            }
        }
    }
}

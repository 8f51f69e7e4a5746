/*
 * Base component for a screen, driven through IBaseScreen and IActivatable. Init stores the
 * screen's id, history, layer and parameters and makes sure a CanvasGroup exists. Without a usable
 * transition, Show and Hide switch visibility at once. With one, they play an animation, and its
 * completion arrives later through Activate or Deactivate, called by the animator's ScreenActivate
 * and ScreenDeactivate behaviours. Subclasses react through the virtual callbacks, and outside
 * code listens through VisibleStateChanged and ActivatedStateChanged.
 */
using System;
using Core;
using GarraRel.Utility.Extensions;
using GarraRel.Utility.Interfaces;
using UnityEngine;

namespace ToolkitUI.ScreenManagement
{
    [DisallowMultipleComponent]
    public class BaseScreen : MonoBehaviour, IBaseScreen, IActivatable
    {
        [Header("Sounds")]
        [SerializeField]
        private string m_SoundTransitionIn;
        [SerializeField]
        private string m_SoundTransitionOut;
        
        /// <summary>
        /// Found on the same GameObject during Init; null when the screen has no transition
        /// component.
        /// </summary>
        private AnimatedScreenTransition mScreenTransition;

        private EScreen mScreenId;
        private EScreenHistory mHistory;
        private object mParameters;
        private EScreenLayers mLayer;
        private CanvasGroup mCanvasGroup;

        private bool mIsTransitionning;

        private bool mIsInitialized;

        public EScreen ScreenId => mScreenId;

	    public EScreenLayers Layer => mLayer;

        EScreenHistory IBaseScreen.History => mHistory;

        object IBaseScreen.Parameters => mParameters;
	    
	    bool IBaseScreen.IsInitialized => mIsInitialized;

        /// <summary>
        /// Decided by whether an AnimatedScreenTransition was found during Init and its animator
        /// has a controller; false before Init.
        /// </summary>
        public bool CanUseTransition => mScreenTransition != null && mScreenTransition.m_Animator.runtimeAnimatorController != null;

        public bool IsInteractable 
        {
            get {
                // False when there is no CanvasGroup, which is the case before Init adds one.
                if (mCanvasGroup)
                {
                    return mCanvasGroup.interactable;
                }
                return false;
            }
        }

        /// <summary>
        /// ScreenCommand.IsTransitionEnd waits on this for every screen in a command.
        /// </summary>
        public bool IsTransitionning => mIsTransitionning;

        public string SoundTransitionIn => m_SoundTransitionIn;
        public string SoundTransitionOut => m_SoundTransitionOut;
        
        
        public event Action<bool> ActivatedStateChanged;
        public event Action<bool> VisibleStateChanged;

        /// <summary>
        /// Components are looked up only on the first call, so Init can be repeated to change id,
        /// layer or parameters; OnInit runs last, after every field is set.
        /// </summary>
        public void Init(EScreen aScreenId, EScreenHistory aHistory, EScreenLayers aLayer, object aParameter = null) {
            if (mScreenTransition == null) {
                mScreenTransition = GetComponent<AnimatedScreenTransition>();
            }

            if (mCanvasGroup == null) {
                mCanvasGroup = GetComponent<CanvasGroup>();
                // Added when missing, so interactability can always be toggled.
                if (mCanvasGroup == null) {
                    mCanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
                }
            }

            mScreenId = aScreenId;
            mHistory = aHistory;
	        mParameters = aParameter;
	        
	        mLayer = aLayer;

	        mIsInitialized = true;
	        
            OnInit(aParameter);
        }

        #region callback
        protected virtual void OnBeforeActivate()
        {
            
        }

        protected virtual void OnBeforeDeactivate()
        {
            
        }
        
        protected virtual void OnActivate()
        {
            
        }

        protected virtual void OnDeactivate()
        {
            
        }

	    protected virtual void OnBeforeShow()
	    {}

	    protected virtual void OnAfterShow()
	    {}

	    protected virtual void OnBeforeHide()
	    {}

	    protected virtual void OnAfterHide()
	    {}

	    protected virtual void OnInit(object aParameter) {
	    }

	    protected virtual void OnShow(bool aBackward = false) {
	    }

	    protected virtual void OnHide(bool aBackward = false) {
	    }

	    protected virtual bool OnValidateBeforeHide() {
	        return true;
	    }

        protected virtual void OnInteractableStateChanged(bool aInteractable) {
        }

        protected virtual bool OnApplicationBack()
        {
            return false;
        }
        
        protected virtual bool OnBack()
        {
            return true;
        }
        #endregion

        #region interfaces
        void IBaseScreen.Show()
        {
            // Without a transition the screen becomes visible at once and OnShow runs; with one,
            // OnShow is not called, and OnAfterShow follows later in Activate instead.
            if (CanUseTransition)
            {
                OnBeforeShow();
                // Stays true until Activate runs.
                mIsTransitionning = true;
                mScreenTransition.PlayScreenAnimationIn();
            }
            else 
            {
                OnShow();
                VisibleStateChanged.SafeInvoke(true);
            }
        }
        void IBaseScreen.Hide()
        {
            // Same split as Show: the animated path ends in Deactivate, which raises the
            // visibility event and calls OnAfterHide.
            if (CanUseTransition)
            {
                OnBeforeHide();
                mIsTransitionning = true;
                mScreenTransition.PlayScreenAnimationOut();
            }
            else 
            {
                OnHide();
                VisibleStateChanged.SafeInvoke(false);
            }
        }

        void IBaseScreen.SetInteractable(bool aInteractable)
        {
            // Only a real change is applied and reported, so repeated calls with the same value
            // raise nothing.
            if (mCanvasGroup && mCanvasGroup.interactable != aInteractable) {
                mCanvasGroup.interactable = aInteractable;
                OnInteractableStateChanged(mCanvasGroup.interactable);
           }
        }

        bool IBaseScreen.HideRequested() {
            return OnValidateBeforeHide();
        }

        bool IBaseScreen.BackRequested()
        {
            return OnBack();
        }

        bool IBaseScreen.ApplicationBackRequested()
        {
            return OnApplicationBack();
        }

        void IActivatable.PreActivate()
        {
            OnBeforeActivate();
        }

        void IActivatable.Activate()
        {
            // For an animated Show, the visibility event is raised here rather than in Show, once
            // the animation state has exited; OnActivate and ActivatedStateChanged run on both
            // paths.
            if (CanUseTransition)
            {
                mIsTransitionning = false;
                VisibleStateChanged.SafeInvoke(true);
                OnAfterShow();
            }
            OnActivate();
            
            ActivatedStateChanged.SafeInvoke(true);
        }

        void IActivatable.PreDeactivate()
        {
            ((IBaseScreen) this).SetInteractable(false);
            OnBeforeDeactivate();
        }

        void IActivatable.Deactivate()
        {
            // Mirrors Activate for the hide animation.
            if (CanUseTransition)
            {
                mIsTransitionning = false;
                VisibleStateChanged.SafeInvoke(false);
                OnAfterHide();
            }
            OnDeactivate();
            
            ActivatedStateChanged.SafeInvoke(false);
        }
        #endregion
    }
}

/*
 * Keeps one registry of live UI screens, creating each from its ScreenMap prefab on demand and
 * placing it in one of a stack of layers that are built at startup. Show requests are validated
 * first, which can auto-hide the top screen of a single-screen layer. A coroutine then creates and
 * initialises the screen and either sends a Show command or fills one that was queued while
 * grouping. Command callbacks record history and raise the public events, and Back walks that
 * history. Input blocking is recomputed across layers when a screen is added or a layer empties,
 * and hidden screens are destroyed. The same singleton also drives a background VideoPlayer and a
 * per-region logo lookup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Utility.Unity;
using UnityEngine.Video;
using UnityEngine.Rendering;

using GarraRel.Utility.Interfaces;

namespace ToolkitUI.ScreenManagement
{
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        const string TAG = "ScreenManager";

        [SerializeField]
        private Camera m_ScreenCamera;
        [SerializeField]
        private ScreenLayerMap m_LayerMap;
        [SerializeField]
        private ScreenMap m_ScreenMap;
        public FontMaterialMap LilitaRubikMap;

        #region Backgrounds
        [SerializeField]
        private VideoPlayer videoPlayer;
        [SerializeField]
        private BackgroundVideoMap backgroundVideos;
        [SerializeField]
        private LogoByRegionMap logos;
        #endregion Backgrounds

        /// <summary>
        /// Raised from CreateScreen right after instantiation and layer registration, before
        /// PreActivate and before the screen's Init, so handlers see a screen that has no id or
        /// parameters yet.
        /// </summary>
        public event Action<BaseScreen> ScreenInstantiated;
        /// <summary>
        /// Raised after the screen is registered in history and told to Show, both for
        /// command-driven shows and for instant shows.
        /// </summary>
        public event Action<BaseScreen> OnScreenShow;
        public event Action<BaseScreen> OnScreenHide;

        /// <summary>
        /// Holds only screens that are fully created and not yet hidden. An entry is added once
        /// creation finishes and removed as soon as a hide is accepted, so a screen still animating
        /// out is no longer listed here. A null value is treated everywhere as already hidden.
        /// </summary>
        private Dictionary<EScreen, BaseScreen> mScreenList;
        private Dictionary<EScreenLayers, ScreenLayer> mLayerList;
        /// <summary>
        /// Built once in Init from the layers that exist at that moment; layers added later would
        /// not be seen by back handling or input blocking.
        /// </summary>
        private TopToBottomLayerScreenCollection mTopToBottomScreenCollection;
        private ScreenCommandControl mCommandControl;
        private ScreenHistory mHistory;
        private GameObject mRootLayers;

        /// <summary>
        /// Ids whose creation coroutine has started but not yet registered the screen; lets
        /// IsScreenBeingCreated and InternalShowInstant see creations still in flight.
        /// </summary>
        private readonly List<EScreen> m_ScreensBeingCreated = new List<EScreen>();

        /// <summary>
        /// Set whenever GenericPopup is shown with a parameter, and read by CreateScreen so the
        /// popup gets its data while it is being instantiated. Nothing resets it, so a later
        /// GenericPopup creation with no parameter still receives the last data stored.
        /// </summary>
        private object genericPopupParameters = null;

        public Camera Camera { get { return m_ScreenCamera; } }
        public bool InTransition { get { return mCommandControl != null && mCommandControl.InTransition; } }

        /// <summary>
        /// Order matters here: the dictionaries must exist before CreateLayers fills mLayerList,
        /// and the top-to-bottom collection must be built after it, because its constructor copies
        /// the layer values once.
        /// </summary>
        protected override void Init()
        {
            Input.multiTouchEnabled = false;

            mScreenList = new Dictionary<EScreen, BaseScreen>();
            mLayerList = new Dictionary<EScreenLayers, ScreenLayer>();
            mHistory = new ScreenHistory();
            mCommandControl = new ScreenCommandControl();
            mCommandControl.OnCommandShow += OnCommandShow;
            mCommandControl.OnCommandHide += OnCommandHide;

            CreateLayers();
            ValidateScreens();

            mTopToBottomScreenCollection = new TopToBottomLayerScreenCollection(mLayerList.Values);

            //make sure there is no rotation Android
            Screen.orientation = ScreenOrientation.LandscapeLeft;

            Application.lowMemory += LowMemory;
        }

        void Update()
        {
            // Gives the command control its per-frame tick; commands sent or queued elsewhere rely
            // on this call to advance.
            mCommandControl.ProcessCommand();

            // Unity also reports the Android back button as Escape, so both reach the screens'
            // back handling.
            if (Input.GetKeyDown(KeyCode.Escape)) { NotifyBackPressed(); }

            // Runs every frame: once the cached previous game state names a screen outside this
            // list of startup and warning screens, Loading is hidden. Repeat calls cost little,
            // because Hide returns true at once when Loading is not listed.
            var previousGameState = MonoSingleton<CachingManager>.Instance.PreviousGameStateMessage;
            if (previousGameState != null
                && previousGameState.Screen != GameScreen.Loading
                && previousGameState.Screen != default(GameScreen)
                && previousGameState.Screen != GameScreen.Splash
                && previousGameState.Screen != GameScreen.SaveWarning
                && previousGameState.Screen != GameScreen.SplashImageScreen
                && previousGameState.Screen != GameScreen.PlayLink
                && previousGameState.Screen != GameScreen.EpilepsyWarningScreen)
            {
                Hide(EScreen.Loading);
            }
        }

        /// <summary>
        /// Called by the command control when a Show command runs, and directly by
        /// InternalShowInstant. The screen is registered in history with its parameters before
        /// Show, so Back can later re-show it with the same parameters.
        /// </summary>
        void OnCommandShow(BaseScreen aScreen)
        {
            IBaseScreen iScreen = aScreen as IBaseScreen;
            mHistory.Register(iScreen, iScreen.Parameters);
            iScreen.Show();

            if (OnScreenShow != null)
            {
                OnScreenShow(aScreen);
            }
        }
        /// <summary>
        /// Reached from the command control or directly from HideInstant; it neither removes the
        /// screen from mScreenList nor touches history, so callers must do both.
        /// </summary>
        void OnCommandHide(BaseScreen aScreen)
        {
            (aScreen as IBaseScreen).Hide();

            if (OnScreenHide != null)
            {
                OnScreenHide(aScreen);
            }
        }

        /// <summary>
        /// Go BACK in the history.
        /// 
        /// It will try to hide the current screen
        /// After it will hide it, it will try to show the last screen
        /// </summary>
        /// <returns>
        /// True is operation is successful
        /// </returns>
        public bool Back()
        {
            if (mHistory.HaveHistory())
            {
                // The entry returned here is treated as the current screen; Unregister below drops
                // it only after the screen agrees to go back and to hide. If either refuses, false
                // is returned and history is left unchanged.
                ScreenHistory.SScreenInfo info = mHistory.Back();

                if (!RequestBack(info.mScreenId)) return false;
                if (!Hide(info.mScreenId)) return false;

                mHistory.Unregister();

                // Example: with history Menu then Options, Options is hidden and unregistered,
                // then Menu is re-shown here with its stored parameters and no history mode. An
                // empty history makes Back a no-op that still returns true.
                if (mHistory.HaveHistory())
                {
                    info = mHistory.Back();
                    ShowWithParameter(info.mScreenId, info.mScreenParameters, EScreenHistory.None);
                }
            }

            return true;
        }

        /// <summary>
        /// Remove all screens in history until the requested one.
        /// Used when we need to force to go back to a particular screen
        /// </summary>
        /// <param name="aScreenId"></param>
        public void PopHistoryUntil(EScreen aScreenId)
        {
            // Only history entries are dropped; no screen is hidden or shown by this call.
            if (mHistory.HaveHistory())
            {
                mHistory.PopUntil(aScreenId);
            }
        }

        /// <summary>
        /// Show a screen
        /// </summary>
        /// <param name="aScreenId"></param>
        public bool Show(EScreen aScreenId, EScreenHistory aScreenHistory = EScreenHistory.None)
        {
            // A true result only means the request was accepted, because the screen appears after
            // the coroutine has created it. IsGrouping is read now, so a show requested inside a
            // group fills its queued command even if the group ends while the screen is still
            // loading.
            if (!ValidateBeforeShow(aScreenId)) return false;

            StartCoroutine(InternalShow(aScreenId, null, aScreenHistory, mCommandControl.IsGrouping));

            return true;
        }

        /// <summary>
        /// Show generic popup
        /// </summary>
        /// <param name="string title"></param>
        /// <param name="string content"></param>
        /// <param name="Action<bool> callBack"></param>
        /// <param name="bool isYesBtnNeeded"></param>
        /// <param name="bool isNoBtnNeeded"></param>
        /// <param name="string btnYesText"></param>
        /// <param name="string btnNoText"></param>
        public bool ShowGenericPopup(string title, string content, Action<bool> callBack = null, bool isYesBtnNeeded = true,
            bool isNoBtnNeeded = true, string btnYesText = null, string btnNoText = null, bool isBackBtnNeeded = true,
            bool needTitle = true, float delay = 0.5f, bool campaignPopup = false, bool doNotHide = false, bool forceEraseCampaignString = false)
        {
            // Validated without queueing, so the popup bypasses any open group. The array order
            // below is the layout GenericPopup.SetGenericPopupData receives through
            // genericPopupParameters, so entries must not be reordered.
            if (!ValidateBeforeShow(EScreen.GenericPopup, false)) return false;

            ShowInstantPopupWithParameter(EScreen.GenericPopup, new object[]
            {
                title,
                content,
                callBack,
                isYesBtnNeeded,
                isNoBtnNeeded,
                btnYesText,
                btnNoText,
                isBackBtnNeeded,
                needTitle,
                delay,
                campaignPopup,
                doNotHide,
                forceEraseCampaignString
            });

            return true;
        }

        public bool ShowInstant(EScreen aScreenId, EScreenHistory aScreenHistory = EScreenHistory.None)
        {
            if (!ValidateBeforeShow(aScreenId, false)) return false;

            // The instant path never goes through the command control: the screen shows as soon as
            // it is created, with no group or queue involved.
            StartCoroutine(InternalShowInstant(aScreenId, null, aScreenHistory));

            return true;
        }

        public bool ShowWithParameter(EScreen aScreenId, object aParam, EScreenHistory aScreenHistory = EScreenHistory.None)
        {
            if (!ValidateBeforeShow(aScreenId)) return false;

            // Stored before the coroutine starts so that CreateScreen, which runs inside it, can
            // hand the data to the new popup.
            if (aScreenId == EScreen.GenericPopup)
            {
                genericPopupParameters = aParam;
            }

            StartCoroutine(InternalShow(aScreenId, aParam, aScreenHistory, mCommandControl.IsGrouping));

            return true;
        }

        public bool ShowInstantWithParameter(EScreen aScreenId, object aParam, EScreenHistory aScreenHistory = EScreenHistory.None)
        {
            if (!ValidateBeforeShow(aScreenId, false)) return false;

            StartCoroutine(InternalShowInstant(aScreenId, aParam, aScreenHistory));

            return true;
        }

        public bool ShowPopupWithParameter(EScreen aScreenId, object aParam)
        {
            if (aScreenId == EScreen.GenericPopup)
            {
                genericPopupParameters = aParam;
            }

            return ShowWithParameter(aScreenId, aParam, EScreenHistory.None);
        }

        public bool ShowInstantPopupWithParameter(EScreen aScreenId, object aParam)
        {
            if (aScreenId == EScreen.GenericPopup)
            {
                genericPopupParameters = aParam;
            }

            return ShowInstantWithParameter(aScreenId, aParam, EScreenHistory.None);
        }

        /// <summary>
        /// Hide a screen
        /// </summary>
        public bool Hide(EScreen aScreenId)
        {
            // Returns true when the id is not listed or maps to null, so callers such as Back
            // treat an absent screen as already hidden. The screen itself can veto through
            // HideRequested, and then nothing changes.
            BaseScreen screen = null;
            if (mScreenList.TryGetValue(aScreenId, out screen))
            {
                if (screen == null) return true;

                if ((screen as IBaseScreen).HideRequested())
                {
                    (screen as IActivatable).PreDeactivate();

                    // Inside a group the hide is queued with its id and replayed by
                    // EndScreenGroup; otherwise it is sent now. In both cases the entry is removed
                    // from mScreenList immediately, so HaveScreen is false while the hide may
                    // still be playing.
                    if (mCommandControl.IsGrouping)
                    {
                        mCommandControl.PendingCommand(ScreenCommand.EScreenCommand.Hide, aScreenId, screen);
                    }
                    else
                    {
                        mCommandControl.SendCommand(ScreenCommand.EScreenCommand.Hide, screen);
                    }

                    mScreenList.Remove(aScreenId);

                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Hide screen instantly when id is known
        /// </summary>
        public bool HideInstant(EScreen aScreenId)
        {
            BaseScreen screen = null;
            if (mScreenList.TryGetValue(aScreenId, out screen))
            {
                if (screen == null) return true;

                if ((screen as IBaseScreen).HideRequested())
                {
                    (screen as IActivatable).PreDeactivate();

                    // Skips the command control and calls the hide callback directly, so the hide
                    // happens in this call and is never grouped.
                    OnCommandHide(screen);

                    mScreenList.Remove(aScreenId);

                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hide screen instantly when layer is known
        /// </summary>
        public bool HideInstantAllScreenFromLayer(EScreenLayers aLayerId)
        {
            ScreenLayer layer = FindLayer(aLayerId);
            // Stops at the first screen that refuses to hide and returns false; screens already
            // hidden by the loop stay hidden, and the rest stay shown.
            foreach (BaseScreen screen in layer.EnumerateScreensTopToBottom())
            {
                if (!HideInstant(screen.ScreenId))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ask if a screen is present and shown
        /// </summary>
        public bool HaveScreen(EScreen aScreenId, string locKey = "")
        {
            // These ids are aliases for GenericPopup, which is the only one of them ever stored.
            // For example, HaveScreen(InfoPopup) is true whenever any GenericPopup is listed.
            if (aScreenId == EScreen.CampaignConfirm
                || aScreenId == EScreen.UplayRegister
                || aScreenId == EScreen.UplayWelcomeBack
                || aScreenId == EScreen.InfoPopup
                || aScreenId == EScreen.InGameConfirm)
            {
                if (aScreenId == EScreen.CampaignConfirm)
                {
                    // Only for CampaignConfirm with a non-empty key does the popup's Text also
                    // have to match; with a null or empty key it falls through to the plain
                    // GenericPopup check.
                    if (locKey != null && locKey != string.Empty)
                    {
                        return mScreenList.ContainsKey(EScreen.GenericPopup) && (mScreenList[EScreen.GenericPopup] as GenericPopup).Text == locKey;
                    }
                }
                return mScreenList.ContainsKey(EScreen.GenericPopup);
            }
            else
            {
                return mScreenList.ContainsKey(aScreenId);
            }
        }

        public bool IsScreenBeingCreated(EScreen aScreenId)
        {
            // Uses the same alias mapping as HaveScreen, so creation of any of these ids is
            // tracked under GenericPopup.
            if (aScreenId == EScreen.CampaignConfirm
                || aScreenId == EScreen.UplayRegister
                || aScreenId == EScreen.UplayWelcomeBack
                || aScreenId == EScreen.InfoPopup
                || aScreenId == EScreen.InGameConfirm)
            {
                return m_ScreensBeingCreated.Contains(EScreen.GenericPopup);
            }
            else
            {
                return m_ScreensBeingCreated.Contains(aScreenId);
            }
        }

        /// <summary>
        /// Get a screen if present and shown
        /// </summary>
        public T GetScreen<T>(EScreen aScreenId) where T : BaseScreen
        {
            // HaveScreen can map several ids to GenericPopup, so those aliased ids get that popup.
            if (HaveScreen(aScreenId))
            {
                // An aliased id is not a key itself, so this falls back to GenericPopup; the as
                // cast gives null when the stored screen is not a T.
                return (mScreenList.ContainsKey(aScreenId) ? mScreenList[aScreenId] : mScreenList[EScreen.GenericPopup]) as T;
            }

            return null;
        }

        /// <summary>
        /// Get all screens inside a given layer
        /// </summary>
        public List<BaseScreen> GetAllScreenFromLayer(EScreenLayers aLayerId)
        {
            // Returns a new list, ordered top to bottom, so callers can hide or change screens
            // while walking it without disturbing the layer's own enumeration.
            ScreenLayer layer = FindLayer(aLayerId);
            List<BaseScreen> screenList = new List<BaseScreen>();
            foreach (BaseScreen screen in layer.EnumerateScreensTopToBottom())
            {
                screenList.Add(screen);
            }
            return screenList;
        }

        /// <summary>
        /// Get the top most screen inside a  given layer
        /// </summary>
        public T GetTopScreenByLayer<T>(EScreenLayers aLayerId) where T : BaseScreen
        {
            ScreenLayer layer = FindLayer(aLayerId);

            if (layer.HaveScreen())
            {
                return layer.GetTopScreen() as T;
            }

            return null;
        }

        /// <summary>
        /// Group screen action (pending show, hide etc.)
        /// </summary>
        public void BeginScreenGroup()
        {
            mCommandControl.BeginGroup();
        }

        /// <summary>
        /// End screen group and show each screen after last pending screen has finished to play (show, hide etc.)
        /// </summary>
        public void EndScreenGroup()
        {
            // Closing the group first means shows requested while the pending commands replay are
            // sent directly instead of being queued again. Placeholder Show commands whose screens
            // are still loading are filled later by InternalShow.
            mCommandControl.EndGroup();

            StartCoroutine(mCommandControl.SendPending());
        }

        /// <summary>
        /// Manually register a screen to ScreenManager
        /// </summary>
        public void RegisterScreen(Component aScreenObject, EScreenLayers aLayerId)
        {
            if (aScreenObject == null)
            {
                return;
            }

            // The camera is set before layer insertion, because SetLayer may change
            // interactability of a screen that must already be fully wired.
            SetCamera(aScreenObject);
            SetLayer(aScreenObject, aLayerId);
        }

        /// <summary>
        /// Gives the current screen a chance to refuse a history step; an absent or null screen
        /// never blocks it.
        /// </summary>
        bool RequestBack(EScreen aScreenId)
        {
            BaseScreen screen = null;
            if (mScreenList.TryGetValue(aScreenId, out screen))
            {
                if (screen == null) return true;
                return (screen as IBaseScreen).BackRequested();
            }

            return true;
        }

        bool ValidateBeforeShow(EScreen aScreenId, bool aIsQueued = true)
        {
            // Both lookups use the indexer, so every id needs a ScreenMap entry and its default
            // layer must exist in mLayerList.
            ScreenData data = m_ScreenMap[aScreenId];
            ScreenLayer layer = mLayerList[data.m_DefaultLayer];

            // auto hide the top screen if not multiple
            if (!layer.LayerData.m_MultipleScreens && layer.HaveScreen())
            {
                BaseScreen screen = layer.GetTopScreen();
                if (screen != null)
                {
                    if (!Hide(screen.ScreenId))
                    {
                        return false;
                    }
                }
            }

            // In group mode a placeholder Show command is queued now, in call order. The screen
            // instance is filled in later by InternalShow; instant shows skip the queue.
            if (aIsQueued && mCommandControl.IsGrouping)
            {
                mCommandControl.PendingCommand(ScreenCommand.EScreenCommand.Show, aScreenId, null);
            }

            return true;
        }

        IEnumerator InternalShow(EScreen aScreenId, object aParam, EScreenHistory aScreenHistory, bool aIsGrouped)
        {
            // A show for an id that is already listed does nothing here.
            if (!mScreenList.ContainsKey(aScreenId))
            {
                m_ScreensBeingCreated.Add(aScreenId);
                // DifficultyPopup alone waits one second before being created; the id is already
                // marked as being created during the wait.
                if (aScreenId == EScreen.DifficultyPopup)
                {
                    yield return new WaitForSeconds(1f);
                }
                CoroutineWithData<BaseScreen> coroutine = new CoroutineWithData<BaseScreen>(this, CreateScreen(aScreenId), null);
                yield return coroutine.Coroutine;
                BaseScreen screen = coroutine.result;
                // Checked again after the yields, because another show of the same id may have
                // finished while this one waited. In that case this duplicate instance, already
                // placed in a layer and pre-activated, is destroyed.
                if (!mScreenList.ContainsKey(aScreenId))
                {
                    ScreenData data = m_ScreenMap[aScreenId];
                    screen.Init(aScreenId, aScreenHistory, data.m_DefaultLayer, aParam);

                    if (aIsGrouped)
                    {
                        // Completes the placeholder Show command that ValidateBeforeShow queued
                        // when the group was open.
                        mCommandControl.FillPendingCommand(ScreenCommand.EScreenCommand.Show, screen);
                    }
                    else
                    {
                        mCommandControl.SendCommand(ScreenCommand.EScreenCommand.Show, screen);
                    }
                    m_ScreensBeingCreated.Remove(aScreenId);
                    mScreenList.Add(aScreenId, screen);
                }
                else
                {
                    if (m_ScreensBeingCreated.Contains(aScreenId))
                    {
                        m_ScreensBeingCreated.Remove(aScreenId);
                    }
                    Destroy(screen.gameObject);
                }
            }
        }

        IEnumerator InternalShowInstant(EScreen aScreenId, object aParam, EScreenHistory aScreenHistory)
        {
            // Unlike InternalShow, there is no second check after the yield, so a show of an id
            // already being created is skipped here.
            if (!mScreenList.ContainsKey(aScreenId) && !m_ScreensBeingCreated.Contains(aScreenId))
            {
                m_ScreensBeingCreated.Add(aScreenId);
                CoroutineWithData<BaseScreen> coroutine = new CoroutineWithData<BaseScreen>(this, CreateScreen(aScreenId), null);
                yield return coroutine.Coroutine;
                BaseScreen screen = coroutine.result;

                ScreenData data = m_ScreenMap[aScreenId];
                screen.Init(aScreenId, aScreenHistory, data.m_DefaultLayer, aParam);
                // Calls the show callback directly, so history and OnScreenShow happen at once
                // without the command control.
                OnCommandShow(screen);

                m_ScreensBeingCreated.Remove(aScreenId);
                mScreenList.Add(aScreenId, screen);

            }
        }

        /// <summary>
        /// Yields the screen as its last value, which the callers read back through
        /// CoroutineWithData.result.
        /// </summary>
        private IEnumerator CreateScreen(EScreen aScreenId)
        {
            ScreenData screenData = m_ScreenMap[aScreenId];
            if (screenData.m_Screen == null)
            {
                Debug.LogError(string.Format(
                    "[ScreenManager::CreateScreen] The screen '{0}' is not assigned in the ScreenMap.", aScreenId));
            }

            // Example of the order that follows: GenericPopup data is applied before registration,
            // then the canvas camera and layer are set, state handlers are attached,
            // ScreenInstantiated fires, and finally PreActivate runs.
            BaseScreen screen = Instantiate(screenData.m_Screen);

            if (aScreenId == EScreen.GenericPopup)
            {
                if (genericPopupParameters != null)
                {
                    screen.GetComponent<GenericPopup>().SetGenericPopupData(genericPopupParameters);
                }
            }

            RegisterScreen(screen, screenData.m_DefaultLayer);
            // The lambdas capture this instance so the shared handlers know which screen changed
            // state.
            screen.ActivatedStateChanged += (isActivated) => OnScreenActivatedStateChanged(screen, isActivated);
            screen.VisibleStateChanged += (isVisible) => OnScreenVisibleStateChanged(screen, isVisible);
            if (ScreenInstantiated != null)
            {
                ScreenInstantiated(screen);
            }
            (screen as IActivatable).PreActivate();
            yield return screen;
        }

        void ValidateScreens()
        {
            HashSet<BaseScreen> dirtyScreen = new HashSet<BaseScreen>();
            foreach (EScreen screenId in Enum.GetValues(typeof(EScreen)))
            {
                BaseScreen screen = m_ScreenMap[screenId].m_Screen;
                if (!System.Object.ReferenceEquals(screen, null))
                {
                    if (!dirtyScreen.Contains(screen))
                    {
                        dirtyScreen.Add(screen);
                    }
                }
            }
        }

        /// <summary>
        /// Blocking is measured before the screen is added, from screens in layers above this one.
        /// The new screen is interactable unless one of those layers blocks input.
        /// </summary>
        void SetLayer(Component aScreen, EScreenLayers aLayerId)
        {
            ScreenLayer layer = FindLayer(aLayerId);
            if (layer == null) return;

            bool inputIsBlocked = AreInputsBlockedByAboveLayers(aLayerId);

            layer.AddScreen(aScreen);

            if (aScreen is IBaseScreen)
            {
                (aScreen as IBaseScreen).SetInteractable(!inputIsBlocked);

                // If the topmost layer holding any screen blocks input, every screen in lower
                // layers becomes non-interactable. For example, adding a screen to a blocking
                // popup layer freezes all screens beneath it.
                ScreenLayer topMostUsedLayer = mTopToBottomScreenCollection.GetTopMostUsedLayer();
                if (topMostUsedLayer != null)
                {
                    if (topMostUsedLayer.LayerData.m_BlockInput)
                    {
                        SetScreensBelowInteractable(topMostUsedLayer.LayerId, false);
                    }
                }
            }
        }

        void SetCamera(Component aScreen)
        {
            // Looks for a Canvas on the root first and falls back to the first one among its
            // children.
            Canvas screenCanvas = aScreen.GetComponent<Canvas>();
            if ((screenCanvas == null) || (screenCanvas.ToString() == "null"))
            {
                screenCanvas = aScreen.GetComponentInChildren<Canvas>();
            }

            screenCanvas.worldCamera = m_ScreenCamera;

            // Only the first Camera component found is removed (not its GameObject), so that
            // screen renders through m_ScreenCamera alone.
            Camera cameraComponent = aScreen.GetComponentInChildren<Camera>();
            if (cameraComponent)
            {
                Destroy(cameraComponent);
            }
        }

        void NotifyBackPressed()
        {
            // Walks all screens from the top layer down; the first screen whose handler returns
            // true consumes the back press and stops the walk.
            foreach (BaseScreen screen in mTopToBottomScreenCollection)
            {
                if ((screen as IBaseScreen).ApplicationBackRequested())
                {
                    break;
                }
            }
        }

        void OnScreenActivatedStateChanged(BaseScreen aScreen, bool aActivated)
        {
        }

        void OnScreenVisibleStateChanged(BaseScreen aScreen, bool aVisible)
        {
            if (!aVisible)
            {
                // Subtracts one because the screen being hidden is still in its layer at this
                // point. Example: the last screen of a blocking layer is hidden, the count is 1,
                // so 0 remain, and lower screens become interactable again unless a blocking layer
                // above still holds a screen.
                int nbScreenRemaining = GetAllScreenFromLayer(aScreen.Layer).Count - 1;
                if (nbScreenRemaining <= 0)
                {
                    bool inputIsBlocked = AreInputsBlockedByAboveLayers(aScreen.Layer);
                    SetScreensBelowInteractable(aScreen.Layer, !inputIsBlocked);
                }
                if (aScreen != null)
                {
                    // Every screen that turns invisible is destroyed, so a screen that is shown
                    // again is always a fresh instance.
                    Destroy(aScreen.gameObject);
                }
            }
        }

        /// <summary>
        /// Creates one child object per EScreenLayers value under a "Layers" root, named with its
        /// running index, for example "0 - " followed by the layer name, each initialised from its
        /// layer map data.
        /// </summary>
        void CreateLayers()
        {
            mRootLayers = new GameObject("Layers");
            mRootLayers.transform.SetParent(transform);

            int layerIndex = 0;
            foreach (EScreenLayers screenLayerId in Enum.GetValues(typeof(EScreenLayers)))
            {
                GameObject layerGO = new GameObject(layerIndex++ + " - " + screenLayerId);

                ScreenLayer screenLayer = layerGO.AddComponent<ScreenLayer>();
                screenLayer.Init(screenLayerId, mRootLayers, m_LayerMap[screenLayerId]);

                mLayerList.Add(screenLayerId, screenLayer);
            }
        }

        void SetScreensBelowInteractable(EScreenLayers aLayerId, bool aInteractable)
        {
            // Covers only layers strictly below aLayerId; the layer itself is left as it is.
            foreach (IBaseScreen screen in mTopToBottomScreenCollection.Under(aLayerId))
            {
                screen.SetInteractable(aInteractable);
            }
        }

        bool AreInputsBlockedByAboveLayers(EScreenLayers aScreenLayer)
        {
            // Only screens are enumerated, so a blocking layer that is empty never counts as
            // blocking.
            foreach (BaseScreen screen in mTopToBottomScreenCollection.Above(aScreenLayer))
            {
                ScreenLayer layerOfScreen = FindLayer(screen.Layer);
                if (layerOfScreen.LayerData.m_BlockInput)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for a layer id that was never created rather than throwing.
        /// </summary>
        ScreenLayer FindLayer(EScreenLayers aLayerId)
        {
            ScreenLayer layer;
            mLayerList.TryGetValue(aLayerId, out layer);
            return layer;
        }

        EScreenLayers GetTopLayerId()
        {
            return (EScreenLayers)(Enum.GetValues(typeof(EScreenLayers)).Length - 1);
        }


        private void LowMemory()
        {
            // Stopping the player before unloading lets its clip count as unused.
            TerminateVideoPlayer();
            Resources.UnloadUnusedAssets();
        }

    public LogoInfo GetLogoInfoByRegion(ERegion region)
    {
        return logos[region];
    }

    /// <summary>
    /// Holds the single prepare-and-play coroutine, so a new request or a stop can cancel the one
    /// still running.
    /// </summary>
    Coroutine backgroundVideoCoroutine;
    public void PlayBackgroundVideo(EBackgroundVideo videoClip)
    {
        if (backgroundVideoCoroutine != null) StopCoroutine(backgroundVideoCoroutine);
        // Pausing before the clip swap keeps the old clip from playing on while the new one
        // prepares.
        videoPlayer.Pause();
        videoPlayer.clip = backgroundVideos[videoClip];
        backgroundVideoCoroutine = StartCoroutine(PrepareAndPlayBackgroundVideo());
    }

    public void ResumeBackGroundVideo()
    {
        videoPlayer.Play();
    }

    public void StopBackgroundVideo()
    {
        if (backgroundVideoCoroutine != null)
            StopCoroutine(backgroundVideoCoroutine);
        videoPlayer.Pause();
        backgroundVideoCoroutine = null;
    }

    /// <summary>
    /// Waits one frame, then polls preparation for up to two seconds of unscaled time, so the wait
    /// still ends while timeScale is 0. Play is called even if preparation did not finish in time.
    /// </summary>
    IEnumerator PrepareAndPlayBackgroundVideo()
    {
        yield return null;
        videoPlayer.Prepare();
        float prepareTimer = 0;
        while (!videoPlayer.isPrepared)
        {
            prepareTimer += Time.unscaledDeltaTime;
            if (prepareTimer >= 2f) break;
            yield return null;
        }
        videoPlayer.Play();
    }

    public EBackgroundVideo GetCurrentBackgroundVideo()
    {
        if (videoPlayer.clip == null)
        {
            return EBackgroundVideo.None;
        }

        // Maps the current clip's asset name back to its enum value; any other name gives None.
        switch (videoPlayer.clip.name)
        {
            case "VIDEO_Menus":
                return EBackgroundVideo.MainMenu;
            case "VIDEO_EmptyWaterBackground":
                return EBackgroundVideo.EmptyWaterBackground;
            default:
                return EBackgroundVideo.None;
        }
    }

    /// <summary>
    /// Unlike StopBackgroundVideo, which only pauses, this calls Stop, so the player loses its
    /// playback position.
    /// </summary>
    public void TerminateVideoPlayer()
    {
        if (backgroundVideoCoroutine != null)
            StopCoroutine(backgroundVideoCoroutine);
        backgroundVideoCoroutine = null;
        videoPlayer.Stop();
    }


    public Camera BackgroundCamera;

    #region TopToBottomLayerScreenCollection
    /// <summary>
    /// Orders layers opposite to how they were given, and enumerates each layer's screens top to
    /// bottom, layer by layer.
    /// </summary>
    private class TopToBottomLayerScreenCollection : IEnumerable<BaseScreen>
    {
        private readonly List<ScreenLayer> mScreenLayers;

        public TopToBottomLayerScreenCollection(IEnumerable<ScreenLayer> aScreenLayers)
        {
            mScreenLayers = new List<ScreenLayer>(aScreenLayers);
            mScreenLayers.Reverse();
        }

        /// <summary>
        /// Relies on layer values being contiguous from 0 in the same order as the list. Example
        /// with layers 0 to 3 stored as [3,2,1,0]: Under(2) gives fromIndex 2, so the range is
        /// [1,0].
        /// </summary>
        public TopToBottomLayerScreenCollection Under(EScreenLayers aLayerId)
        {
            var fromIndex = mScreenLayers.Count - (int)aLayerId;
            var range = mScreenLayers.GetRange(fromIndex, mScreenLayers.Count - fromIndex);
            return new TopToBottomLayerScreenCollection(range);
        }

        public TopToBottomLayerScreenCollection Above(EScreenLayers aLayerId)
        {
            // Same index rule as Under. Example with [3,2,1,0]: Above(1) gives stopAtIndex 3 and a
            // range of two items, [3,2], which leaves out layer 1 itself.
            var stopAtIndex = mScreenLayers.Count - (int)aLayerId;
            var range = mScreenLayers.GetRange(0, stopAtIndex - 1);
            return new TopToBottomLayerScreenCollection(range);
        }

        /// <summary>
        /// Returns the highest layer that currently holds a screen, or null when every layer is
        /// empty.
        /// </summary>
        public ScreenLayer GetTopMostUsedLayer()
        {
            foreach (ScreenLayer layer in mScreenLayers)
            {
                if (layer.HaveScreen())
                {
                    return layer;
                }
            }
            return null;
        }

        /// <summary>
        /// Enumeration is lazy, so each pass reflects the layers' current contents.
        /// </summary>
        public IEnumerator<BaseScreen> GetEnumerator()
        {
            foreach (ScreenLayer layer in mScreenLayers)
            {
                foreach (BaseScreen screen in layer.EnumerateScreensTopToBottom())
                {
                    yield return screen;
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    #endregion TopToBottomLayerScreenCollection
}
}

/*
 * Pages through help content. Each HelpPageData entry gives an image, a title key and
 * slash-separated content keys, which SetPage localizes before marking the matching dot animator
 * as connected. Pages change through ChangePage, called by the arrow buttons or by a horizontal
 * swipe that Update detects, and wrap around at both ends. In Classic game mode only page 1 is
 * shown, the outer dots and the arrows are hidden, and both ChangePage and the swipe handling
 * return early.
 */
using System;
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : PopupScreen
{
    public override GamePopup PopupType { get; } = GamePopup.Help;

    public Image HelpImage;
    public TextMeshProUGUI PageTitle;
    public TextMeshProUGUI PageContent;

    [SerializeField]
    public HelpPageData[] PagesData;

    [SerializeField]
    private Animator[] Dots;

    [SerializeField]
    private BoxCollider2D SwipeCollider;

    [SerializeField]
    private GameObject ArrowsParent;

    private int currentIndex;
    /// <summary>
    /// A negative x means no swipe is in progress; it is set when a touch begins on SwipeCollider
    /// and reset to -1 when the touch ends.
    /// </summary>
    private Vector2 touchOrigin = -Vector2.one;

    public void OnClose()
    {
        MonoSingleton<ScreenManager>.Instance.Hide(EScreen.HelpPopup);

        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
    }

    public void ChangePage(bool increment)
    {
        if (GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic) return;

        currentIndex += increment ? 1 : -1;

        // Wraps at both ends: with 3 pages, going back from 0 gives 2 and going forward from 2
        // gives 0.
        if (currentIndex < 0)
        {
            currentIndex = PagesData.Length - 1;
        }
        else if (currentIndex >= PagesData.Length)
        {
            currentIndex = 0;
        }

        MonoSingleton<SoundManager>.Instance.Play(increment ? "Battle_Cube_Sfx_Ship_Rotate_01" : "Battle_Cube_Sfx_Ship_Rotate_02");
        SetPage(currentIndex);
    }

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        // Single page for CLASSIC
        if (GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic)
        {
            // Hiding dots 0 and 2 requires Dots to hold at least 3 entries; SetPage(1) then
            // connects the middle dot.
            Dots[0].gameObject.SetActive(false);
            Dots[2].gameObject.SetActive(false);
            ArrowsParent.SetActive(false);

            SetPage(1);
        }
        else
        {
            SetPage(0);
        }
    }

    protected override bool OnApplicationBack()
    {
        OnClose();
        return true;
    }

    private void Update()
    {
        if (GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic)
        {
            return;
        }

        int movementDirection = 0;
        float xMovement = 0f;

        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began)
            {
                Vector3 touchWorldPosition = MonoSingleton<ScreenManager>.Instance.Camera.ScreenToWorldPoint(touch.position);

                // The touch's world point is tested against 2D colliders, and a swipe starts only
                // when the collider found is SwipeCollider.
                Collider2D hit = Physics2D.OverlapPoint(touchWorldPosition);
                if (SwipeCollider == hit)
                {
                    touchOrigin = touch.position;
                }
            }
            else if (touch.phase == TouchPhase.Ended && touchOrigin.x >= 0)
            {
                // Only the first touch is tracked, and only when its start was recorded on the
                // swipe area.
                xMovement = touch.position.x - touchOrigin.x;
                touchOrigin.x = -1;

                movementDirection = xMovement > 0 ? 1 : -1;
            }
        }

        // Touch positions are in screen pixels. For example, a swipe from x 300 to x 450 moves 150
        // and goes to the next page, while one ending at x 250 moves -50 and is ignored.
        if (movementDirection != 0 && Math.Abs(xMovement) > 100)
        {
            ChangePage(movementDirection > 0);
        }
    }

    private void SetPage(int index)
    {
        HelpPageData data = PagesData[index];
        HelpImage.sprite = data.HelpImage;

        PageTitle.text = string.IsNullOrEmpty(data.TitleLocKey) ? "(missing)" : LocalizationManager.GetTermTranslation(data.TitleLocKey);
        PageContent.text = string.Empty;

        // For example, "A/B" gives two keys, each translated and followed by a newline; an empty
        // value or "//" gives no keys and shows "(missing)".
        string[] keys = data.ContentLocKeys.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (keys.Length < 1)
        {
            PageContent.text = "(missing)";
        }
        else
        {
            foreach (string key in keys)
            {
                PageContent.text += LocalizationManager.GetTermTranslation(key) + '\n';
            }
        }

        for (int i = 0; i < Dots.Length; i++)
        {
            // Dots are indexed by page, so only the dot whose index equals the page number is set
            // as connected.
            Dots[i].SetBool("Connected", i == index);
        }
    }
}

[Serializable]
public class HelpPageData
{
    public Sprite HelpImage;
    public string TitleLocKey;
    public string ContentLocKeys;
}

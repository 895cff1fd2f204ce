/*
 * Lists one selector for each category plus one extra leading entry. Start builds the selectors
 * from a pool, and they are filled again whenever the screen is shown or a purchase completes
 * while it is visible. Show and OnPurchaseSuccess both go through Refresh, which restarts the
 * container's delayed sub-animations and then calls RefreshSelectors. Until Start has run,
 * RefreshSelectors only updates the unlock-all button. The selector whose index matches
 * LastSelectedIndex is selected.
 */
using MS;
using UnityEngine;
using UnityEngine.UI;

public class CategoryScreen : UIScreen
{
    /// <summary>
    /// Compared with selector indexes, which start at -1, so the default -1 targets the extra
    /// leading selector.
    /// </summary>
    [HideInInspector]
    public int LastSelectedIndex = -1;

    [SerializeField]
    private CategorySelector categorySelectorTemplate;
    [SerializeField]
    private Transform categorySelectorsContainer;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Scrollbar scrollBar;
    [SerializeField]
    private int[] previewIndexes;

    [SerializeField]
    private GameObject purchaseButton;

    private UIDelayedActivator delayedActivator;
    private PooledList<CategorySelector> selectorPool;

    private CategorySelector firstSelector;

    private bool initialized;

    public override void Awake()
    {
        base.Awake();

        delayedActivator = categorySelectorsContainer.GetComponent<UIDelayedActivator>();
    }

    public void Start()
    {
        selectorPool = new PooledList<CategorySelector>(categorySelectorTemplate, categorySelectorsContainer);
        // One more than the category count, because the first pooled selector takes index -1 in
        // RefreshSelectors.
        selectorPool.SetCount(PersistentSingleton<ResourceManager>.Instance.CategoryNames.Length + 1);
        
        initialized = true;

        RefreshSelectors();

        delayedActivator.ActivateSubAnimators();
    }

    public void OnButton_UnlockAll()
    {
        ScreenManager.ShowScreen<IAPCatalogueScreen>();
        AnalyticsManager.Instance.LogIAPButton(AnalyticsManager.IAPButtonItem.CategorySelectionScreen);
    }

    public void OnPurchaseSuccess()
    {
        if (IsVisible)
        {
            Refresh();
        }
    }

    public void RefreshSelectors()
    {
        if (purchaseButton)
        {
            purchaseButton.SetActive(SaveManager.Instance.SavedGame.UnlockedAll == false);
        }

        // Before Start the pool does not exist yet, so only the purchase button can be refreshed.
        if (!initialized)
            return;

        // The counter starts at -1 so the first selector is the extra entry.
        var i = -1;

        foreach (var selector in selectorPool)
        {
            // Only indexes inside previewIndexes get a preview. With 3 preview indexes, selectors
            // 0 to 2 get previewIndexes[i], while -1 and 3 or more get -1.
            if (previewIndexes.Length > i && i >= 0)
            {
                selector.Set(i, previewIndexes[i]);
            }
            else
            {
                selector.Set(i, -1);
            }

            if (i == LastSelectedIndex)
            {
                firstSelector = selector;
            }

            i++;
        }

        if (firstSelector != null)
        {
            firstSelector.SetSelected();
        }
    }

    public override void Hide()
    {
        base.Hide();

        if (delayedActivator)
        {
            delayedActivator.CancelAnimation();
        }
    }

    private void OnEnable()
    {
    }

    public override void Show()
    {
        base.Show();
        Refresh();
    }

    public void Refresh()
    {
        delayedActivator.ActivateSubAnimators();

        RefreshSelectors();
    }
}

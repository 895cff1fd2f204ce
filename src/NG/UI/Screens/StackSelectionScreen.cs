/*
 * Lists the stacks of one category as recycled preview elements. The category's stacks are
 * filtered by the toggles and sorted by the active sorter, and a pool lays out one placeholder per
 * stack. StackPreviewElement instances wait in inactiveSelectors until EnableSelector moves one
 * into a placeholder, and DisableSelector parks it again. Update deactivates the parked ones about
 * once a second. At most one element per rebuild is selected: the first one or, when the same
 * category is reopened, the previously chosen stack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using System.Linq;

public class StackSelectionScreen : UIScreen {

    [SerializeField]
    private StackPreviewElement stackSelectorTemplate;
    [SerializeField]
    private Transform stackSelectorsContainer;
    [SerializeField]
    private Placeholder placeHolderTemplate;
    [SerializeField]
    private MultistateToggle sortIndex;
    [SerializeField]
    private MultistateToggle sortBlocks;
    [SerializeField]
    private MultistateToggle sortPlays;
    [SerializeField]
    private Toggle filterUncompletedToggle;
    [SerializeField]
    private Toggle filterCompletedToggle;
    [SerializeField]
    private Toggle filterFavourites;
    [SerializeField]
    private Toggle filterRankedToggle;
    [SerializeField]
    private Toggle filterUnlockedToggle;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Scrollbar scrollBar;
    [SerializeField]
    private GameObject noResultsObject;
    [SerializeField]
    private GameObject unlockCategoryButton;
    [SerializeField]
    private NGTextReplacer iapTextReplacer;

    public int CategoryIndex;
    /// <summary>
    /// Compared in SetCategory to tell whether the same category is being reopened.
    /// </summary>
    public int PreviousCategoryIndex;

    MS.UIDelayedActivator delayedActivator;
    List<StackPreviewElement> activeSelectors;
    List<StackPreviewElement> inactiveSelectors;
    PooledList<Placeholder> placeholderPool;
    List<StackData> stacksList;
    float timer;
    /// <summary>
    /// Holds the StackId of the selected stack, not its position in the list.
    /// </summary>
    public int CurrentSelectionIndex = 0;

    /// <summary>
    /// True while the previous stack should be selected again instead of the first element.
    /// </summary>
    bool selectPrevious;

    bool initialized;
    /// <summary>
    /// Set once an element is selected, so later EnableSelector calls in the same rebuild cannot
    /// select another.
    /// </summary>
    bool selectionPicked;

    StackPreviewElement tempElement;

    public StackSelectionScreen() {
    }

    public override void Awake() {
        base.Awake();
        Initialize();
        // State 1 of the index sorter gives ascending order by index as the default.
        sortIndex.SetState(1);
    }

    public void OnButton_UnlockCategory() {
        PersistentSingleton<IAPManager>.Instance.PurchaseCategory(CategoryIndex, Refresh);
        SingletonBehaviour<AnalyticsManager>.Instance.LogIAPButton(AnalyticsManager.IAPButtonItem.StackSelectionScreen);
    }

    public override void SetInteractable(bool value) {
        base.SetInteractable(value);
    }

    void Update() {
        timer += Time.unscaledDeltaTime;
        // Parked selectors are deactivated here rather than when they are released, at most about
        // once per second of unscaled time.
        if(timer > 1) {
            timer = 0;
            foreach(var selector in inactiveSelectors) {
                selector.gameObject.SetActive(false);
            }
        }
    }

    public override void Hide() {
        base.Hide();
        if(delayedActivator) {
            delayedActivator.CancelAnimation();
        }
    }

    void Initialize() {
        // Guarded by a flag, so the calls from Awake and SetCategory set up the lists and the pool
        // only once.
        if(initialized)
            return;

        filterUncompletedToggle.isOn = false;
        filterCompletedToggle.isOn = false;
        filterFavourites.isOn = false;
        // The ranked and unlocked filters are optional references and are checked for null
        // wherever they are used.
        if(filterRankedToggle != null) {
            filterRankedToggle.isOn = false;
        }
        if(filterUnlockedToggle != null) {
            filterUnlockedToggle.isOn = false;
        }


        initialized = true;
        delayedActivator = stackSelectorsContainer.GetComponent<MS.UIDelayedActivator>();
        stacksList = new List<StackData>();
        inactiveSelectors = new List<StackPreviewElement>();
        activeSelectors = new List<StackPreviewElement>();
        placeholderPool = new PooledList<Placeholder>(placeHolderTemplate, stackSelectorsContainer);
    }

    public void SetCategory(int index) {
        // Reopening the category shown last keeps the scroll position and tries to select the
        // previous stack again; a new category scrolls to the start.
        bool selectPrevious = PreviousCategoryIndex == index;

        this.selectPrevious = selectPrevious;

        CategoryIndex = index;
        if(!selectPrevious) {
            scrollRect.horizontalNormalizedPosition = 0;
        }

        Initialize();
        UpdateSelectors();
        PreviousCategoryIndex = CategoryIndex;
        RefreshINAPButton();

        if(iapTextReplacer) {
            iapTextReplacer.SetInsertValues(new[] { PersistentSingleton<ResourceManager>.Instance.GetCategoryName(index) });
        }
    }

    public void SetSelected(StackPreviewElement element) {
        if(!selectionPicked) {
            selectionPicked = true;
            element.SetSelected();
            CurrentSelectionIndex = element.StackId;
        }
    }

    void UpdateSelectors(bool updateSelection = true) {
        if(!initialized)
            return;

        // Refresh passes false, so an existing pick stays and no new element is selected.
        if(updateSelection)
            selectionPicked = false;

        stacksList = PersistentSingleton<ResourceManager>.Instance.GetStacksByCategory(CategoryIndex);
        stacksList = FilterStacks(stacksList);
        stacksList = SortStacks(stacksList);

        noResultsObject.SetActive(stacksList.Count == 0);

        // One placeholder per stack, each given its list position; EnableSelector takes that same
        // position as its index.
        placeholderPool.SetCount(stacksList.Count);
        int currentIndex = 0;
        foreach(Placeholder item in placeholderPool) {
            item.Initialize(currentIndex);
            currentIndex++;
        }
        delayedActivator.ActivateSubAnimators();

        // Every selector that was in use is parked for reuse; it stays in its old placeholder
        // until EnableSelector takes it.
        inactiveSelectors.AddRange(activeSelectors);
        activeSelectors.Clear();
    }

    public List<StackData> FilterStacks(List<StackData> stacks) {
        // With no filter on, the input list itself is returned unchanged.
        if(!filterCompletedToggle.isOn && !filterFavourites.isOn && !filterUncompletedToggle.isOn && (filterRankedToggle == null || !filterRankedToggle.isOn) && (filterUnlockedToggle == null || !filterUnlockedToggle.isOn)) {
            return stacks;
        }

        List<StackData> newStacks = new List<StackData>();

        // Completed and uncompleted both on yields every stack, completed ones first, and neither
        // on also keeps every stack. The filters after this only remove items, so they combine as
        // AND.
        if(!filterUncompletedToggle.isOn && !filterCompletedToggle.isOn) {
            newStacks.AddRange(stacks);
        } else {
            if(filterCompletedToggle.isOn) {
                newStacks.AddRange(stacks.Where(s => s.Stats.Finished));
            }
            if(filterUncompletedToggle.isOn) {
                newStacks.AddRange(stacks.Where(s => !s.Stats.Finished));
            }
        }


        if(filterFavourites.isOn) {
            newStacks.RemoveAll(s => !s.Stats.Favourite);
        }

        if(filterRankedToggle != null && filterRankedToggle.isOn) {
            newStacks.RemoveAll(s => !s.Stats.Ranked);
        }

        if(filterUnlockedToggle != null && filterUnlockedToggle.isOn) {
            newStacks.RemoveAll(s => !s.Stats.Unlocked);
        }
        return newStacks;
    }

    public StackPreviewElement EnableSelector(int index) {
        if(stacksList.Count == 0)
            return null;

        // Reuses the oldest parked selector if there is one; otherwise a new one is instantiated
        // from the template inside the placeholder.
        if(inactiveSelectors.Count == 0) {
            tempElement = Instantiate(stackSelectorTemplate, placeholderPool[index].transform);
        } else {
            tempElement = inactiveSelectors[0];
            tempElement.transform.SetParent(placeholderPool[index].transform);
            inactiveSelectors.RemoveAt(0);
        }

        tempElement.transform.localPosition = Vector3.zero;
        activeSelectors.Add(tempElement);
        tempElement.Set(stacksList[index].Index);
        // Rebind resets the animator, so a recycled element plays its activate animation from the
        // start.
        tempElement.GetComponent<Animator>().Rebind();
        tempElement.GetComponent<Animator>().SetTrigger("activate");

        if(selectPrevious) {
            // If the remembered stack is no longer in the filtered list, selection falls back to
            // the element at position 0.
            if(!stacksList.Any(s => s.Index == CurrentSelectionIndex)) selectPrevious = false;
        }

        if(selectPrevious) {
            if(tempElement.StackId == CurrentSelectionIndex) {
                SetSelected(tempElement);
            }
        } else {
            if(index == 0) {
                SetSelected(tempElement);
            }
        }
        return tempElement;
    }

    public void DisableSelector(StackPreviewElement selector) {
        inactiveSelectors.Add(selector);
        activeSelectors.Remove(selector);
    }

    List<StackData> SortStacks(List<StackData> stacks) {
        // The first sorter found in state 1 or 2 applies, checked in the order index, plays,
        // blocks. State 1 sorts ascending and state 2 descending.
        if(sortIndex.CurrentState == 1) {
            return stacks.OrderBy(s => s.Index).ToList();
        } else if(sortIndex.CurrentState == 2) {
            return stacks.OrderBy(s => s.Index).Reverse().ToList();
        } else if(sortPlays.CurrentState == 1) {
            return stacks.OrderBy(s => s.Stats.TimesPlayed).ToList();
        } else if(sortPlays.CurrentState == 2) {
            // Reversing, sorting stably, then reversing again gives descending order with ties
            // kept in input order: A(1),B(1),C(2) becomes C,B,A, then B,A,C, then C,A,B.
            return stacks.AsEnumerable().Reverse().OrderBy(s => s.Stats.TimesPlayed).Reverse().ToList();
        } else if(sortBlocks.CurrentState == 1) {
            return stacks.OrderBy(s => s.BlockCount).ToList();
        } else if(sortBlocks.CurrentState == 2) {
            return stacks.AsEnumerable().Reverse().OrderBy(s => s.BlockCount).Reverse().ToList();
        }
        return stacks;
    }

    public void ResetSorters(MultistateToggle sorter) {
        // Clears every sorter and restores only the chosen one, so at most one sorter is left
        // non-zero.
        var savedState = sorter.CurrentState;
        sortIndex.SetState(0);
        sortBlocks.SetState(0);
        sortPlays.SetState(0);
        sorter.SetState(savedState);
    }

    void OnEnable() {
        SetCategory(CategoryIndex);
        delayedActivator.ActivateSubAnimators();
    }

    public override void Show() {
        base.Show();
    }

    public void Refresh() {
        UpdateSelectors(false);
        RefreshINAPButton();
    }

    void RefreshINAPButton() {
        if(unlockCategoryButton)
            unlockCategoryButton.SetActive(!SingletonBehaviour<SaveManager>.Instance.IsCategoryUnlocked(CategoryIndex) && CategoryIndex >= 0);
    }

    public void OnButton_Random() {
        // Picks only from the unlocked stacks in the currently filtered list; if there are none,
        // nothing starts.
        var stacks = stacksList.Where(s => s.Stats.Unlocked);
        if(stacks.ToList().Count > 0)
            GameManager.Instance.StartStack(stacks.GetRandomElement().Index, false);
    }
}

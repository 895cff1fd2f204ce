/*
 * Shows one category entry with its name, sprite, optional preview stack and finished-stack count,
 * all read from ResourceManager. Clicking it records the index on both screens and swaps them, and
 * selecting it notifies the one listener set through SetOnSelectEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq; 
using MS;

public class CategorySelector : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private Text categoryNameText;
    [SerializeField]
    private Image categoryImage;
    [SerializeField]
    private StackPreviewImage previewImage;
    [SerializeField]
    private Text solvedCounter;
    [SerializeField]
    private RadialProgress progressSlider;
    [SerializeField]
    private GameObject completedOnObject;
    [SerializeField]
    private GameObject completedOffObject;
    [SerializeField]
    private GameObject allCategoryObject;


    public event Action<Transform> Selected;


    private UIDelayedActivator delayedActivator;
    private int index;
    private Selectable selectable;

    void Awake()
    {
        delayedActivator = GetComponent<UIDelayedActivator>();
        selectable = GetComponent<Selectable>();
    }

    // Init
    public void Set(int index, int previewIndex)
    {
        gameObject.SetActive(false);
            
        categoryNameText.text = PersistentSingleton<ResourceManager>.Instance.GetCategoryName(index);
        if(categoryImage)
        {
            // The sprite index is one past the category index, so index -1, the all-categories
            // entry, asks for sprite 0.
            categoryImage.sprite = PersistentSingleton<ResourceManager>.Instance.GetCategorySprite(index + 1);
        }
        if(allCategoryObject)
            allCategoryObject.SetActive(index == -1);

        if(previewImage)
        {
            // A negative previewIndex hides the preview image.
            previewImage.gameObject.SetActive(previewIndex >= 0);
            previewImage.enabled = previewIndex >= 0;
            previewImage.StackIndex = previewIndex;
        }

        this.index = index;
        List<StackData> stacks = PersistentSingleton<ResourceManager>.Instance.GetStacksByCategory(index);
        // Counts stacks whose Finished flag is set; e.g. 3 of 12 gives the text 3/12 and a bar
        // value of 0.25, and the completed object shows only once all 12 are done.
        int solvedCount = stacks.Where(s => s.Stats.Finished == true).Count();
        
        solvedCounter.text = solvedCount + "/" + stacks.Count;
        progressSlider.Value = (float)solvedCount / (float)stacks.Count;

        completedOnObject.SetActive(solvedCount >= stacks.Count);
        completedOffObject.SetActive(solvedCount < stacks.Count);

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        // Both indices are set before the swap so the stack screen opens on this category and the
        // category screen can return to it.
        ScreenManager.GetScreen<CategoryScreen>().LastSelectedIndex = index;
        ScreenManager.GetScreen<StackSelectionScreen>().CategoryIndex = index;
        ScreenManager.HideScreen<CategoryScreen>();
        ScreenManager.ShowScreen<StackSelectionScreen>();
    }

    public void SetSelected()
    {
        
    }

    public void SetOnSelectEvent(Action<Transform> action)
    {
        // Clearing first keeps at most one subscriber, so a second call replaces the listener
        // instead of adding another.
        Selected = null;
        Selected += action;
    }
    public void OnSelect(BaseEventData eventData)
    {
        if(Selected != null)
            Selected.Invoke(transform);
    }
}

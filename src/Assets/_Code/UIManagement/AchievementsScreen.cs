/*
 * Lists one selector per achievement target value and selects the first one. Unity calls OnEnable
 * before Start, so the first RefreshSelectors call returns early because of initialized. Start
 * then builds the pool and does the first fill. Later enables refill the existing selectors and
 * restart the container's delayed activation.
 */
using System.Linq;
using UnityEngine;

public class AchievementsScreen : UIScreen
{
    [SerializeField]
    private AchievementSelector achievementSelectorTemplate;

    [SerializeField]
    private Transform selectorContainer;

    private MS.UIDelayedActivator delayedActivator;
    private PooledList<AchievementSelector> selectorPool;

    private bool initialized;
    private AchievementSelector firstSelector;

    public override void Awake()
    {
        base.Awake();

        delayedActivator = selectorContainer.GetComponent<MS.UIDelayedActivator>();
    }

    private void OnEnable()
    {
        if (delayedActivator)
        {
            delayedActivator.ActivateSubAnimators();
        }

        RefreshSelectors();
    }

    public void Start()
    {
        selectorPool = new PooledList<AchievementSelector>(achievementSelectorTemplate, selectorContainer);

        // The pool holds one selector per target value across all achievements, e.g. two
        // achievements with 3 and 2 targets give 5, which is the number of slots RefreshSelectors
        // fills.
        selectorPool.SetCount(SingletonBehaviour<AchievementManager>.Instance.Achievements.Sum(s => s.TargetValues.Length));

        initialized = true;

        RefreshSelectors();

        if (delayedActivator)
        {
            delayedActivator.ActivateSubAnimators();
        }
    }

    /// <summary>
    /// index runs flat across all achievements, so achievement A's targets take slots 0 to 2 and
    /// B's take 3 and 4, each selector getting its achievement and target position.
    /// </summary>
    public void RefreshSelectors()
    {
        if (!initialized)
        {
            return;
        }

        int index = 0;

        foreach (Achievement achievement in SingletonBehaviour<AchievementManager>.Instance.Achievements)
        {
            for (int i = 0; i < achievement.TargetValues.Length; i++)
            {
                selectorPool[index].Set(achievement, i);

                if (index == 0)
                {
                    firstSelector = selectorPool[index];
                }

                index++;
            }
        }

        if (firstSelector != null)
        {
            firstSelector.SetSelected();
        }
    }
}

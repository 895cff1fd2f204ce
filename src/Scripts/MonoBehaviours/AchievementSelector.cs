/*
 * Fills one achievement entry for a given level with name, description, progress bar, sprite and
 * completed or locked state. It reads the player's stat from SaveManager and the level label from
 * AchievementManager, and Set can be called again to reuse the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementSelector : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private Text counterText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private RadialProgress progress;
    [SerializeField]
    private Image image;
    [SerializeField]
    private GameObject completedState;
    [SerializeField]
    private GameObject lockedState;

    private Achievement achievement;
    private Selectable selectable;

    void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    public void Set(Achievement achievement, int level)
    {
        this.achievement = achievement;
        nameText.text = achievement.GetDisplayName(level);
        descriptionText.text = achievement.GetDisplayDescription(level);

        // The stat is clamped to the level's target, so the text and the radial bar never exceed
        // it; e.g. stat 130 with target 100 shows 100/100 and a bar value of 1.
        float currentValue = Mathf.Clamp(SaveManager.Instance.PlayerStats[achievement.StatType], 0, achievement.TargetValues[level]);
        float target = achievement.TargetValues[level];

        progressText.text = currentValue + "/" + achievement.TargetValues[level];

        // A level past the end of Sprites keeps whatever sprite the image already had.
        if(achievement.Sprites.Length > level)
        {
            image.sprite = achievement.Sprites[level];
        }

        // Done once the achieved level reaches this level; e.g. Achieved 2 marks levels 0 to 2 as
        // completed.
        bool completed = achievement.Achieved >= level;
        
        completedState.SetActive(completed);
        lockedState.SetActive(!completed);

        if(counterText)
            counterText.gameObject.SetActive(false);

        progress.Value = currentValue / target;

        if(levelText)
            levelText.text = AchievementManager.Instance.GetLevelText(level);
    }

    public void OnClick()
    {
    }

    public void SetSelected()
    {
    }
}

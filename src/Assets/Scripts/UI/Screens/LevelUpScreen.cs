/*
 * Reward banner that shows one of four content panels: level-up, achievement, completed category
 * or completed daily challenge. Each Set method fills the shared achievementNameText from a
 * localized reference and calls DisableAll, so only its own panel is left active. Show plays the
 * level-up sound before showing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>   A level up screen.  </summary>
///
public class LevelUpScreen : UIScreen
{
    [SerializeField]
    private Text startLevelText;
    [SerializeField]
    private Text endLevelText;
    [SerializeField]
    private Text achievementNameText;

    [SerializeField]
    private string levelUpInfoString;
    [SerializeField]
    private string achievementInfoString;
    [SerializeField]
    private string categoryInfoString;
    [SerializeField]
    private string dailyInfoString;
    [SerializeField]
    private GameObject levelUpContent;
    [SerializeField]
    private GameObject achievementContent;
    [SerializeField]
    private GameObject categoryContent;
    [SerializeField]
    private GameObject dailyContent;

    [SerializeField]
    private Image achievementIcon;

    public override void Show()
    {
        // The sound plays for every kind of banner, not only level-ups.
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.UILevelUp);

        base.Show();
    }

    /// <summary>   Sets an achievement.  </summary>
    ///
    /// <param name="achievement">  The achievement.    </param>

    public void SetAchievement(Achievement achievement)
    {
        // achievement.Achieved is both the tier passed to GetDisplayName and the sprite index.
        // Achieved 2 uses Sprites[2] only if there are at least 3 sprites; otherwise the icon
        // keeps its previous sprite.
        achievementNameText.text = SheetManager.GetTextFromReference(achievementInfoString, achievement.GetDisplayName(achievement.Achieved));

        if (achievementIcon && achievement.Sprites.Length > achievement.Achieved)
        {
            achievementIcon.sprite = achievement.Sprites[achievement.Achieved];
        }
        
        DisableAll();
        achievementContent.SetActive(true);
    }

    /// <summary>   Sets a level.  </summary>
    ///
    /// <param name="startLevel">   The start level.    </param>
    /// <param name="endLevel">     The end level.      </param>

    public void SetLevel(int startLevel, int endLevel)
    {
        startLevelText.text = startLevel.ToString();
        endLevelText.text = endLevel.ToString();

        // The levels go in their own labels, so this info text needs no inserted value.
        achievementNameText.text = SheetManager.GetTextFromReference(levelUpInfoString);

        DisableAll();
        levelUpContent.SetActive(true);
    }
    
    public void SetCategoryCompleted(int categoryIndex)
    {
        // The category's name is inserted into the referenced text.
        achievementNameText.text = SheetManager.GetTextFromReference(categoryInfoString, ResourceManager.Instance.GetCategoryName(categoryIndex));

        DisableAll();
        categoryContent.SetActive(true);
    }
    
    public void SetDailyCompleted()
    {
        DisableAll();
        dailyContent.SetActive(true);
        achievementNameText.text = SheetManager.GetTextFromReference(dailyInfoString);
    }

    /// <summary>   Disables all.   </summary>

    public void DisableAll()
    {
        // Every Set method calls this before enabling its own panel, so only the panel set last
        // stays active.
        levelUpContent.SetActive(false);
        achievementContent.SetActive(false);
        categoryContent.SetActive(false);
        dailyContent.SetActive(false);
    }
}

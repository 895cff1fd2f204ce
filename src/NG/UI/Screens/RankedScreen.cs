/*
 * Shows the daily challenge: the day's stack preview, a countdown to its end, completion totals
 * and streaks from SaveManager player stats, and a marker when today's stack is solved. Update
 * refreshes the stack and the countdown every ten seconds while the screen runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankedScreen : UIScreen {

    public RankedScreen() {
    }

    [SerializeField]
    private StackPreviewImage stackPreview;
    [SerializeField]
    private GameObject completedObject;
    [SerializeField]
    private Text hoursLeftText;
    [SerializeField]
    private Text minutesLeftText;
    [SerializeField]
    private Text totalCompletedText;
    [SerializeField]
    private Text currentStreakText;
    [SerializeField]
    private Text bestStreakText;

    private float delayTimer;

    int stackIndex;
    System.TimeSpan timeLeft;

    public override void Show() {
        var save = SingletonBehaviour<SaveManager>.Instance;
        UpdateDailyStack();
        // The streak reset is updated before the streak counters are read below.
        SingletonBehaviour<RankedManager>.Instance.UpdateStreakReset();
        totalCompletedText.text = save.PlayerStats.GetValue( PlayerStatType.DailyChallengesCompleted ).ToString();
        currentStreakText.text = save.PlayerStats.GetValue( PlayerStatType.DailyChallengesInARow ).ToString();
        bestStreakText.text = save.PlayerStats.GetValue( PlayerStatType.DailyChallengesBestStreak ).ToString();
        completedObject.SetActive( SingletonBehaviour<RankedManager>.Instance.DailySolved );

        base.Show();
    }

    public void OnButton_Play() {
        SingletonBehaviour<RankedManager>.Instance.StartDaily();
        SingletonBehaviour<AnalyticsManager>.Instance.LogGameMode(AnalyticsManager.GameMode.Daily);
    }

    public void UpdateDailyStack() {
        stackIndex = SingletonBehaviour<RankedManager>.Instance.GetDailyStack();
        stackPreview.StackIndex = stackIndex;
        timeLeft = SingletonBehaviour<RankedManager>.Instance.GetTimeLeft();
        // Minutes are rounded up: with 2:14:20 left this gives 15 minutes and 2 hours, while
        // 2:59:30 gives 60 % 60 = 0 minutes and raises hours to 3.
        int hours = timeLeft.Hours;
        int minutes = (timeLeft.Minutes + 1) % 60;
        if(minutes == 0)
            hours++;

        hoursLeftText.text = hours.ToString();
        minutesLeftText.text = minutes.ToString("00");
    }

    public void Update() {
        // Unscaled time keeps the countdown ticking even when Time.timeScale is zero.
        delayTimer += Time.unscaledDeltaTime;
        if(delayTimer >= 10) {
            delayTimer = 0;
            UpdateDailyStack();
        }
    }
}

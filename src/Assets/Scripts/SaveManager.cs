/*
 * Keeps the player's game data and the in-progress stack in memory. Both are written to
 * PlayerPrefs as Base64 strings of BinaryFormatter output, under "SavedGameData" and
 * "SavedStackData". Awake loads both, and the game data is recreated when the stored "SaveVersion"
 * differs from SaveGameData.Version. Other managers change the game data through this class. The
 * rater and ad properties compare play counters with the baselines set by UpdateAppRater and
 * UpdateAdCounter. Game data is written on quit and after unlocks and rater or ad updates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveManager : SingletonBehaviour<SaveManager> {

	[SerializeField]
	private bool debugClearSaveOnStart;

	private SavedStackData savedStack;

    private SaveGameData savedGame;

    [HideInInspector]
    public PlayerStatsData PlayerStats;

    #region Private data

    private static string SAVEDATA_PATH = "mahjong18_save.sav";
    private static string CONTINUE_PATH = "mahjong18_continue.sav";
    private static string VERSION_PATH = "mahjong18_version.sav";

    #endregion

    #region Public properties

    public SavedStackData SavedStack { get { return this.savedStack; } }

    public SaveGameData SavedGame { get { return this.savedGame; } }

    /// <summary>
    /// False both when no stack was loaded, leaving savedStack null, and when the stored stack has
    /// StackID -1.
    /// </summary>
    public bool CanContinueLastGame { get { return (this.savedStack != null && this.savedStack.StackID != -1); } }

    public bool DemoLocked { get { return PersistentSingleton<GameManager>.Instance.DemoVersion && DemoGamesLeft <= 0; } }

    /// <summary>
    /// Five demo games minus total plays, kept in 0..5: 3 plays leave 2, 7 plays leave 0.
    /// </summary>
    public int DemoGamesLeft { get { return Mathf.Clamp(5 - PlayerStats.GetValue(PlayerStatType.TotalTimesPlayed), 0, 5); } }

	public bool RaterShouldBeDisplayed {
		get {

            if (SavedGame.DontAskForRater)
                return false;

			int raterBetweenCount = PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBetweenRaters;
			// Plays since the rater was last shown, measured from the baseline UpdateAppRater
			// stores.
			int raterCounter = SavedGame.PlayerStats.Statistics[PlayerStatType.TotalTimesPlayed] - SavedGame.LastRaterGameCount;

			// show the first rater once the game count reaches the required first game count
			if (SavedGame.LastRaterGameCount == 0 && SavedGame.PlayerStats.Statistics[PlayerStatType.TotalTimesPlayed] == PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBeforeFirstRater) {
				return true;
			}
            
            // Later prompts need enough plays since the last one and a play count past the first
            // threshold. With first = 3 and between = 5: shown at 3 plays, UpdateAppRater stores
            // 3, next shown at 8.
            return raterCounter >= raterBetweenCount && SavedGame.PlayerStats.Statistics[PlayerStatType.TotalTimesPlayed] > PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBeforeFirstRater;

		}
	}

    public bool AdShouldBeShown {
        get {
            if (SavedGame.AdsDisabled)
                return false;

            int adBetweenCount = PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBetweenAds;
            // Same scheme as the rater, but counted on RawGameStartedCount with the baseline from
            // UpdateAdCounter.
            int adCounter = SavedGame.RawGameStartedCount - SavedGame.LastAdGameCount;
            
            // show the first ad once the game count reaches the required first game count
            if (SavedGame.LastAdGameCount == 0 && SavedGame.RawGameStartedCount == PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBeforeFirstAd)
                return true;

            return adCounter >= adBetweenCount && SavedGame.RawGameStartedCount > PersistentSingleton<GameManager>.Instance.SocialSettings.StacksStartedBeforeFirstAd;
        }
    }

    #endregion

    #region Initialization

    public override void Awake() {

        base.Awake();

        // Game data is loaded first, so PlayerStats, achievements and the language are set before
        // anything reads them.
        LoadData();
        LoadStackData();

	}
	
    void Start() {
        AudioPlayer.SetVolume(SavedGame.Settings.BGMVolume, SavedGame.Settings.SFXVolume);
    }

    #endregion

    #region Data serialization and deserialization

    private string SerializeData(object data) {
        MemoryStream memoryStream = new MemoryStream();
        IFormatter formatter = new BinaryFormatter();
        formatter.Serialize(memoryStream, data);
        // PlayerPrefs holds strings, so the binary output is Base64-encoded.
        string dataString = Convert.ToBase64String(memoryStream.ToArray());
        memoryStream.Close();
        return dataString;
    }

    private T DeserializeData<T>(string stringData) {
        IFormatter formatter = new BinaryFormatter();
        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(stringData));
        T _object = (T)formatter.Deserialize(memoryStream);
        memoryStream.Close();
        return _object;
    }

    #endregion

    #region Global data management

    public void SaveData() {

        // PrepareSave receives the live PlayerStats before serialization, so changes made through
        // PlayerStats are included.
        SavedGame.PrepareSave(PlayerStats);
        PlayerPrefs.SetString("SavedGameData", SerializeData(savedGame));
        // LoadData compares this stored version; raising SaveGameData.Version makes older saves be
        // replaced by fresh data.
        PlayerPrefs.SetInt("SaveVersion", SaveGameData.Version);

    }

    public void LoadData() {

        int dataVersion = PlayerPrefs.GetInt("SaveVersion", 0);
        // The clear-on-start flag only takes effect in debug builds.
        debugClearSaveOnStart = debugClearSaveOnStart && Debug.isDebugBuild;

        if (dataVersion == SaveGameData.Version && PlayerPrefs.HasKey("SavedGameData") && !debugClearSaveOnStart) {
            savedGame = DeserializeData<SaveGameData>(PlayerPrefs.GetString("SavedGameData"));
        }
        else {
            savedGame = new SaveGameData();
        }

        // Stats and default unlocks are validated for both loaded and fresh data.
        PlayerStats = savedGame.PlayerStats;
        PlayerStats.Validate();
        savedGame.ValidateDefaultUnlocks();
        // Manages already completed achievements
        SingletonBehaviour<AchievementManager>.Instance.UpdateFromSaveData(savedGame.AchievementsSaveData);

        SheetManager.CurrentLanguage = SavedGame.Settings.Language;

        Debug.Log("loaded language = " + SavedGame.Settings.Language);
	}

    [ExecuteInEditMode, ContextMenu("ClearSave")]
    public void ClearSave() {
        // Removes only the game data; SaveVersion and SavedStackData stay, and LoadData then
        // starts fresh because the key is missing.
        PlayerPrefs.DeleteKey("SavedGameData");
    }

    public void UnlockAll() {
        // Unlike UnlockCategory, this and RemoveAds do not call SaveData; the change is stored at
        // the next save, such as on quit.
        savedGame.UnlockAll();
    }

    public void UnlockCategory(int index) {
        savedGame.UnlockCategory(index);
        SaveData();
    }

    public void RemoveAds() {
        savedGame.RemoveAds();
    }

    #endregion

    #region Current stack management

    public void CreateStackData() {
        savedStack = new SavedStackData();
        // Fills the new record from the running stack and writes it to PlayerPrefs at once, apart
        // from SaveData.
        savedStack.StackToData();
        PlayerPrefs.SetString("SavedStackData", SerializeData(savedStack));
    }

    public void ClearSavedStack() {
        // Overwrites the stored stack with a new record instead of deleting the key, so
        // LoadStackData still finds one.
        savedStack = new SavedStackData();
        PlayerPrefs.SetString("SavedStackData", SerializeData(savedStack));
    }

    public void LoadStackData() {
        // Without the key, savedStack keeps its previous value, which is null at startup.
        if(PlayerPrefs.HasKey("SavedStackData")) {
            savedStack = DeserializeData<SavedStackData>(PlayerPrefs.GetString("SavedStackData"));
        }
    }

    #endregion

	#region Stack stats management

	public StackStats GetSavedStackStats(int index) {

        return savedGame.GetStackStats(index);

    }

    public StackStats GetCurrentStackStats() {

        return savedGame.GetStackStats(PersistentSingleton<GameManager>.Instance.CurrentStack);

    }

    public void UpdateStackStats(int index, StackStats stats) {

        // Stats are read and written by separate calls; UnlockStack writes its change back through
        // here, so it holds even if GetStackStats hands out a copy.
        savedGame.SetStackStats(index, stats);

    }
    
	#endregion

	#region Quit callback

	public void OnApplicationQuit() {

        SaveData();

	}

    #endregion

    #region Stacks management

    public void UnlockStack(int index) {

        StackStats stats = GetSavedStackStats(index);

        if (!stats.Unlocked) {
            stats.Unlocked = true;
            UpdateStackStats(index, stats);
            Debug.Log("<color=green>Unlocked stack " + index + " </color>");
        }
        else {
            Debug.Log("<color=red>Stack "+ index+"  already unlocked</color>");
        }

        // Saves in both branches, even when the stack was already unlocked.
        SaveData();
    }

    #endregion

    #region Managers

    public void UpdateAppRater(bool rated) {
        if (rated)
            SavedGame.DontAskForRater = true;

        // Resets the baseline for RaterShouldBeDisplayed to the current play count; with rated
        // true the prompt is never offered again.
        SavedGame.LastRaterGameCount = SavedGame.PlayerStats.Statistics[PlayerStatType.TotalTimesPlayed];
        SaveData();
    }

    public void UpdateAdCounter() {
        // Resets the ad baseline so AdShouldBeShown counts from the current number of started
        // games.
        SavedGame.LastAdGameCount = SavedGame.RawGameStartedCount;
        SaveData();
    }

    #endregion

    public void ValidateRankedStacks() {
        SavedGame.ValidateRanked();
    }

    public void SetTOSAccepted(bool value) {
        // Changes memory only; it is written at the next SaveData.
        SavedGame.AnalyticsEnabled = value;
    }

    public bool IsCategoryUnlocked(int index) {
        return SavedGame.UnlockedAll || SavedGame.UnlockedCategories.Contains(index);
    }
}

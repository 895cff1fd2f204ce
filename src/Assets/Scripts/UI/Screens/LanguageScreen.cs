/*
 * Language picker. Show selects the English toggle, applies English and saves. Update then
 * previews whichever toggle gains focus by switching the game language to it. Confirming a toggle
 * through ChangeLanguage applies that language, saves, hides this screen and opens the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LanguageScreen : UIScreen
{
    bool initialized;

    private int currentSelection;

    /// <summary>
    /// Toggle i stands for (Language)i, so the list must be in the same order as the enum.
    /// </summary>
    public List<Toggle> languageToggles;

    private readonly Dictionary<string, Language> languageCodes = new Dictionary<string, Language>()
    {
        {"en-US", Language.English},
        {"en-GB", Language.English},
        {"ja", Language.English},
        {"fr", Language.French},
        {"de", Language.German},
        {"es-419", Language.Spanish},
        {"es", Language.Spanish},
        {"it", Language.Italian},
        {"nl", Language.English},
        {"fr-CA", Language.French},
        {"pt", Language.English},
        {"ru", Language.English},
        {"zh-Hans", Language.English},
        {"zh-Hant", Language.English},
        {"ko", Language.English}
    };

    public override void Show()
    {
        var currentLanguage = Language.English;

        base.Show();
        
        // With a missing or too short toggle list nothing is selected, and currentSelection keeps
        // its previous value.
        if (languageToggles != null && languageToggles.Count > (int)currentLanguage)
        {
            languageToggles[(int)currentLanguage].Select();
            currentSelection = (int)currentLanguage;
        }
        
        initialized = true;

        PersistentSingleton<GameManager>.Instance.ChangeLanguage(currentLanguage);
        
        SaveManager.Instance.SaveData();
    }

    public void ChangeLanguage(int i)
    {
        // Toggle callbacks also fire when a toggle turns off, and may fire before Show; those
        // calls are ignored.
        if (!initialized || languageToggles[i].isOn == false)
            return;

        PersistentSingleton<GameManager>.Instance.ChangeLanguage((Language)i);
        
        SaveManager.Instance.SaveData();

        Hide();

        ScreenManager.ShowScreen<TutorialScreen>();
    }

    void Update()
    {
        // Scans only when focus has left the recorded toggle. If focus is on something other than
        // a toggle, nothing matches and the language stays the same.
        if (EventSystem.current.currentSelectedGameObject != languageToggles[currentSelection].gameObject)
        {
            for (int i = 0; i < languageToggles.Count; i++)
            {
                if (EventSystem.current.currentSelectedGameObject == languageToggles[i].gameObject)
                {
                    // This is a preview only; the choice is saved when ChangeLanguage runs.
                    PersistentSingleton<GameManager>.Instance.ChangeLanguage((Language)i);
                
                    currentSelection = i;

                    break;
                }
            }
        }
    }
}

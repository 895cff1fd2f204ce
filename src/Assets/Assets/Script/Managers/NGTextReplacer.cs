/*
 * Keeps a UI Text showing a localized string picked from a list of entries, each naming a sheet
 * file and a raw text with {key} tokens. RefreshEntries re-syncs each entry's file with
 * SheetManager.FileNames and resolves its preview text. SetText then fills % placeholders from
 * InsertedValues and writes the result. A LanguageChanged subscription re-runs both on a language
 * switch, and because the component runs in edit mode, OnValidate repeats them when inspector
 * values change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class NGTextReplacer : MonoBehaviour
{

    private Text text;
    /// <summary>
    /// Fetches the sibling Text on first access and caches it; it stays null only while no Text
    /// component is found.
    /// </summary>
    private Text TextObject
    {
        get
        {
            if (text != null)
                return text;
            else
            {
                TextObject = GetComponent<Text>();
                return text;
            }
        }
        set { text = value; }
    }

    [HideInInspector]
    public bool initialized = false;

    public bool replaceFont = true;

    /// <summary>
    /// Returns at once when already initialized; the flag is set only after a Text is found, so a
    /// call made without one is retried on the next call.
    /// </summary>
    public void Initialize(bool rebuild = true)
    {
        bool fontPresetExists = false;

        if (initialized)
            return;


        if (!SheetManager.isLoaded)
        {
            SheetManager.ReloadDictionaries();
        }

        //try get controlText object
        if (TextObject != null)
        {
            if (EntryList != null)
            {
                SetText(selectedEntryIndex, rebuild);

                if (fontPresetExists && replaceFont)
                {
                    FontManager.ChangeFontPreset(TextObject, EntryList[selectedEntryIndex].rawText, SheetManager.FileNames[EntryList[selectedEntryIndex].fileIndex]);
                }
            }
            initialized = true;
        }
        
        
    }

    private void Awake()
    {
        initialized = false;

        // Removing before adding leaves exactly one subscription even if this handler was already
        // attached.
        SheetManager.LanguageChanged -= OnLanguageChanged;
        SheetManager.LanguageChanged += OnLanguageChanged;

        RefreshEntries();
        Initialize(false);
    }

    private void OnDestroy()
    {
        SheetManager.LanguageChanged -= OnLanguageChanged;
    }

    void OnLanguageChanged()
    {
        // Clearing the flag lets Initialize run again, and the entries are refreshed first so
        // preview texts resolve against the new language's sheets.
        initialized = false;
        RefreshEntries();
        Initialize();
        GetComponent<RectTransform>().ForceUpdateRectTransforms();
    }
    
    void OnEnable()
    {
        Initialize();
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    //used in editor
    void OnValidate()
    {
        bool fontPresetExists = false;

        RefreshEntries();

        //if textObject doesnt exist, then we skip (because we are in another prefab's OnValidate)
        if (TextObject)
        {
            SetText(selectedEntryIndex, false);

            if (fontPresetExists && replaceFont)
            {
                FontManager.ChangeFontPreset(TextObject, EntryList[selectedEntryIndex].rawText, SheetManager.FileNames[EntryList[selectedEntryIndex].fileIndex]);
            }
        }
        
        Initialize(false);
    }

    /// <summary>
    /// Clamps each entry's fileIndex down to the last file (not below zero). If the stored name
    /// differs from the name at that index, the index moves to the name's position, or, if the name
    /// is gone, the entry takes the name at the index. With FileNames [A.csv, B.csv], an entry at
    /// index 5 named B.csv ends at index 1, while one named C.csv at index 1 is renamed B.csv.
    /// </summary>
    void RefreshEntries()
    {
        int i = -1;
        foreach (var entry in EntryList)
        {

            while ( entry.fileIndex > SheetManager.FileNames.Count -1 && entry.fileIndex > 0 )
            {
                entry.fileIndex--;
            }

            //if the file name doesnt match the one with same fileIndex in SheetManager
            if (entry.fileName != SheetManager.FileNames[entry.fileIndex])
            {
                if ((i = SheetManager.FileNames.IndexOf(entry.fileName)) >= 0)
                {
                    entry.fileIndex = i;
                }
                else
                {
                    entry.fileName = SheetManager.FileNames[entry.fileIndex];
                }
            }
            
            //resync preview text
            entry.previewText = SheetManager.ReplaceText(entry.rawText, SheetManager.FileNames[entry.fileIndex]);
        }
    }

    /// <summary>
    /// An out-of-range index is ignored and the current entry stays selected.
    /// </summary>
    public void SwitchEntry(int index)
    {
        if (index >= 0 && index < EntryList.Count)
        {
            selectedEntryIndex = index;
            SetText(index);

        }
    }

    void SetText(int index, bool rebuild = true)
    {
        if (TextObject != null && index < EntryList.Count)
        {
            TextObject.text = SheetManager.InsertVariables(EntryList[index].previewText, InsertedValues);

            if (rebuild)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            }
        }
    }

    /// <summary>
    /// The values are copied, so later changes to the caller's array do not affect the text; the
    /// selected entry is redrawn at once.
    /// </summary>
    public void SetInsertValues(params string[] values) {

        InsertedValues = new string[values.Length];
        Array.Copy(values, InsertedValues, values.Length);
        
        
        SetText(selectedEntryIndex);
    }

    public List<Entry> EntryList;
    public int selectedEntryIndex = 0;

    [Serializable]
    public class Entry
    {
        public int fileIndex;
        public string rawText = string.Empty;
        public string previewText = string.Empty;
        public string fileName = string.Empty;
    }

    public string[] InsertedValues;
}

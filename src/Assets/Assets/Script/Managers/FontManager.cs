/*
 * Applies named font presets (font asset, style and size) from the FontPresets sheet to UI Text
 * components. Presets are built on first use and cached, and a later SheetManager reload does not
 * rebuild them. The three-argument ChangeFontPreset finds a preset ID in the last column of the
 * row that a text's key points to and passes it to the two-argument overload.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class FontManager
{
    private static Dictionary<string, FontPreset> fontPresets;

    private static void LoadData()
    {
        var fontDictionary = SheetManager.Dictionaries["FontPresets"];
        fontPresets = new Dictionary<string, FontPreset>();

        foreach ( var row in fontDictionary ) {
            // Each row is key, font name, style and size; int.Parse throws on a size that is not
            // an integer.
            var p = new FontPreset(row.Key, row.Value[0], row.Value[1], int.Parse(row.Value[2]));
            fontPresets.Add(p.ID, p);
            
        }
    }

    public static void ChangeFontPreset( Text uiText, string rawText, string file ) {
        try
        {
            // The key is the first {...} token without any [n] suffix, and a row with only one
            // value column carries no preset. A missing sheet, row or brace pair throws and is
            // logged below.
            var stringArray = SheetManager.Dictionaries[file.Split('.')[0]][SheetManager.GetKeyNameFromText(rawText)];
            if ( stringArray.Length > 1 )
            {
                var s = stringArray[stringArray.Length-1];
                if ( (!String.IsNullOrEmpty(s))  )
                {
                    ChangeFontPreset(uiText, s);
                }
            }
        }
        catch ( Exception e )
        {
            Debug.LogError("FontManager: Error trying to load " + file.Split('.')[0] + " " + rawText + " " + e.Message);
        }
    }

    public static void ChangeFontPreset( Text uiText, string fontPresetID ) {

        if ( fontPresets == null )
        {
            LoadData();
        }
        
        FontPreset preset;
        // An unknown preset ID leaves the text unchanged.
        if (fontPresets.TryGetValue(fontPresetID, out preset))
        {
            uiText.font = preset.Font;
            uiText.fontStyle = preset.Style;
            uiText.fontSize = preset.Size;
        }
    }
}

public class FontPreset {
    public string ID;
    public Font Font;
    public FontStyle Style;
    public int Size;

    public FontPreset(string id, string fontName, string style, int size)
    {
        ID = id;
        // A missing font is logged, but the preset is still created with a null font.
        Font = Resources.Load<Font>("Fonts/" + fontName);
        if (Font == null)
        {
            Debug.LogError("FontManager: Invalid font name - couldn't find '" + fontName + "' font file. Be sure it's located in /Resources/Fonts folder somewhere in the project.");
        }
        // The match is case-insensitive, so bold matches FontStyle.Bold; an unknown name throws.
        Style = (FontStyle)Enum.Parse(typeof(FontStyle), style, true);
        Size = size;

    }

    
}

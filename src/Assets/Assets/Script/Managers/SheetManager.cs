/*
 * Loads every localization sheet listed in the DataFilesList text resource into static
 * dictionaries keyed by language folder plus file name. It then resolves {key}, {sheet:key} and
 * @sheet:key references against the current language. Dictionaries and FileNames load on first
 * access, and ReloadDictionaries rebuilds both. ReplaceText resolves plain keys in one sheet, then
 * GetTextFromReference resolves sheet-qualified references, both through FindKey; InsertVariables
 * fills % placeholders last. Changing CurrentLanguage raises LanguageChanged without reloading,
 * because FindKey prefixes every sheet name with the current language folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;

public class SheetManager
{
    private static Language currentLanguage; 
    private static Dictionary<string, Dictionary<string, string[]>> dictionaries;
    private static List<string> fileNames;

    public static event Action LanguageChanged;

    public static Language CurrentLanguage
    {
        get
        {
            return currentLanguage;
        }
        // Subscribers run before the log line, and the event fires even when the new value equals
        // the old one.
        set
        {
            currentLanguage = value;
            if (LanguageChanged != null)
                LanguageChanged();

            Debug.Log("Language changed to " + CurrentLanguageFolder);
        }
    }

    public static string CurrentLanguageFolder
    {
        get { return GetLanguageString(CurrentLanguage); }
    }

    /// <summary>
    /// Any language without its own case falls back to en.
    /// </summary>
    public static string GetLanguageString ( Language language )
    {
        switch (language)
        {
            case Language.English:
                return "en";
            case Language.French:
                return "fr";
            case Language.German:
                return "de";
            case Language.Spanish:
                return "es";
            case Language.Italian:
                return "it";
            case Language.Polish:
                return "pl";
            default:
                return "en";
        }

    }

    public static Dictionary<string, Dictionary<string, string[]>> Dictionaries
    {
        get
        {
            if (dictionaries == null)
            {
                ReloadDictionaries();
            }
            return dictionaries;

        }
    }

    public static List<string> FileNames
    {
        get
        {
            if (fileNames == null)
            {
                ReloadDictionaries();
            }
            return fileNames;
        }
        set { fileNames = value; }
    }

    public const string DataDirectoryName = "Data";

    public static bool isLoaded = false;
    


    public static string DataPath
    {
        get
        {
            return GetLanguageDataPath(currentLanguage);
        }
    }

    public static string TextFilePath
    {
        get
        {
            return DataPath + "Text/";
        }
    }

    /// <summary>
    /// Joins the two language segments; for English this gives
    /// &lt;dataPath&gt;/Resources/Data/en/Text/en/.
    /// </summary>
    public static string CurrentLanguagePath
    {
        get
        {
            return TextFilePath + CurrentLanguageFolder + "/";
        }
    }

    public static string GetLanguageDataPath( Language language )
    {
        return Application.dataPath + "/Resources/" + DataDirectoryName + "/" + GetLanguageString(language) + "/";
    }

    /// <summary>
    /// Each non-empty line of DataFilesList is a path under Resources. Its sheet key is the last
    /// folder name plus the file name up to the first dot, so with '/' separators Data/en/Menu.csv
    /// becomes enMenu. A repeated key keeps the later file. FileNames keeps only the file names,
    /// with extensions, in list order.
    /// </summary>
    public static void ReloadDictionaries()
    {
        dictionaries = new Dictionary<string, Dictionary<string, string[]>>();

        List<string> textFilePaths = new List<string>();

        //load all from abstract sheet to dictionary
        TextAsset textsFilePathAsset = Resources.Load<TextAsset>("DataFilesList");

        textFilePaths.AddRange(textsFilePathAsset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));


        foreach (string filePath in textFilePaths)
        {
            //get filename including the folder
            string dictionaryKey = Path.GetDirectoryName(filePath).Split('/').Last() + Path.GetFileName(filePath);
            dictionaryKey = dictionaryKey.Split('.')[0];
            if (dictionaries.ContainsKey(dictionaryKey))
            {
                dictionaries[dictionaryKey] = ReadCSVToDict(filePath);
            }
            else
            {
                dictionaries.Add(dictionaryKey, ReadCSVToDict(filePath));
            }

        }

        FileNames = textFilePaths.Select(Path.GetFileName).ToList();

        isLoaded = true;
    }

    public static Dictionary<string, string[]> ReadCSVToDict(string filePath)
    {
        Dictionary<string, string[]> dict = new Dictionary<string, string[]>();

        // Debug Windows players read the raw file from the Resources folder on disk. Other builds
        // load the TextAsset, whose resource path drops the extension, so Data/en/Menu.csv loads
        // Data/en/Menu.
        if (Debug.isDebugBuild && Application.platform == RuntimePlatform.WindowsPlayer)
        {
            fgCSVReader.LoadFromFile(Application.dataPath + "/Resources/" + filePath, AddValuesToDict, dict);
        }
        else
        {   //Android
            string resourcePath = Path.GetDirectoryName(filePath) + "/" + Path.GetFileNameWithoutExtension(filePath);
            string csvString = Resources.Load<TextAsset>(resourcePath).text;
            fgCSVReader.LoadFromString(csvString, AddValuesToDict, dict);
        }

        return dict;
    }

    /// <summary>
    /// Column 0 is the key and the remaining cells become the value array, so the row Title,Hello
    /// gives Title -&gt; [Hello]. Rows whose key is empty, starts with //, or is #REF! are skipped.
    /// On a duplicate key the first row is kept and an error is logged.
    /// </summary>
    static void AddValuesToDict(int line_index, List<string> line, Dictionary<string, string[]> dictionary)
    {
        if (!line[0].StartsWith("//") && line[0] != string.Empty && line[0] != "#REF!" )
        {
            if (dictionary.ContainsKey(line[0]))
            {
                Debug.LogError("SheetManager: There is a duplicate value! (" + line[0] + ")");
            }
            else
            {
                dictionary.Add(line[0], line.Skip(1).ToArray());
            }
        }
    }

    /// <summary>
    /// Returns the text inside the first {...} with any [..] part cut off, so Hi {Score[2]} gives
    /// Score; text without braces throws ArgumentOutOfRangeException.
    /// </summary>
    public static string GetKeyNameFromText(string text)
    {
        Match mat = Regex.Matches(text, @"({)(.*?)(})")[0];
        return mat.Value.Substring(1, mat.Length - 2).Split('[')[0];
    }

    public static string ReplaceText(string text, string file)
    {
        return ReplaceText(text, file, out _);
    }

    /// <summary>
    /// Copies the text between tokens and replaces each {key} with FindKey against the sheet named
    /// by file up to its first dot. A failed lookup returns the token unchanged, so a {Other:Key}
    /// token survives (unless that sheet has a row literally named Other:Key). GetTextFromReference
    /// then resolves it in the Other sheet. success reflects only the last token's lookup and stays
    /// false when there are no tokens.
    /// </summary>
    public static string ReplaceText(string text, string file, out bool success)
    {
        success = false;
        string dictionaryKey = file.Split('.')[0];
        string newText = string.Empty;
        int currentIndex = 0;

        foreach (Match mat in Regex.Matches(text, @"({)(.*?)(})"))
        {
            newText += text.Substring(currentIndex, mat.Index - currentIndex);
            currentIndex = mat.Index + mat.Length;
            string key = mat.Value.Substring(1, mat.Length - 2);
            newText += FindKey(dictionaryKey, key, out success);
        }

        newText += text.Substring(currentIndex, text.Length - currentIndex);
        return GetTextFromReference(newText);
    }

    public static string GetTextFromReference(string referenceString, params string[] insertedValues)
    {
        // With one argument, C# binds to the non-params overload, so this resolves references
        // first and then fills placeholders rather than recursing.
        string processedString = GetTextFromReference(referenceString);

        //insert the values:
        return InsertVariables(processedString, insertedValues);
    }

    /// <summary>
    /// Each %...letter match is found in the original string, and the two characters starting at
    /// its % are replaced by the next value; offset tracks the shift. For You have %d coins in %s
    /// with [5, bag], %d at 9 becomes 5 (offset -1), then %s at 21 is replaced at 20, giving You
    /// have 5 coins in bag. Extra placeholders stay and extra values are ignored.
    /// </summary>
    public static string InsertVariables(string startingString, params string[] insertedValues)
    {

        string processedString = startingString;
        //insert the values:
        if (insertedValues.Length > 0)
        {
            int i = 0;
            int offset = 0;
            foreach (Match mat in Regex.Matches(startingString, @"(%)(.*?)([A-z])"))
            {
                if (i >= insertedValues.Length)
                {
                    break;
                }

                processedString = processedString.Remove(mat.Index + offset, 2);
                processedString = processedString.Insert(mat.Index + offset, insertedValues[i]);
                offset += insertedValues[i].Length - 2;
                i++;
            }
        }
        return processedString;
    }

    public static string GetTextFromReference(string referenceString)
    {
        string processedString = referenceString;

        string key;
        // An @ prefix makes the rest of the string one Sheet:Key reference; anything other than
        // exactly one colon leaves the text unchanged.
        if (referenceString.StartsWith("@"))
        {
            //only one {} in string
            key = referenceString.Substring(1, referenceString.Length - 1);

            string[] split = key.Split(new char[] { ':' });

            if (split.Length == 2)
            {
                processedString = FindKey(split[0], split[1], out _);
            }
        }
        else
        {
            //there are some {} in string, work them inline
            foreach (Match mat in Regex.Matches(referenceString, @"({)(.*?)(})"))
            {

                key = mat.Value.Substring(1, mat.Length - 2);

                string[] split = key.Split(new char[] { ':' });

                if (split.Length == 2)
                {
                    // Replace swaps every copy of the same token at once.
                    processedString = processedString.Replace("{" + key + "}", FindKey(split[0], split[1], out _));
                }
            }
        }

        return processedString;
    }


    /// <summary>
    /// Looks up key in the current language's copy of sheet file. An optional [n] picks value
    /// column n, where 0 is the first column after the key: with Title -&gt; [Hello, Salut],
    /// Title[1] gives Salut. An unknown row, or an n that is not a number or out of range, returns
    /// {key} without its bracket part and success false. Without [n], column 0 is used, and an
    /// empty row logs an error and returns an empty string. A sheet missing from Dictionaries
    /// throws KeyNotFoundException.
    /// </summary>
    public static string FindKey(string file, string key, out bool success)
    {

        success = false;
        string returnString = string.Empty;

        string dictionaryKey = CurrentLanguageFolder + file;

        int parsedNumberInBrackets = 0;

        Match varInBracketsMatch = Regex.Match(key, "(?<=\\[)(.*?)(?=\\])");
        if (varInBracketsMatch.Success)
        {
            key = key.Replace("[" + varInBracketsMatch.Value + "]", string.Empty);

            
        }

        if (Dictionaries[dictionaryKey].ContainsKey(key))
        {
            if (varInBracketsMatch.Success)
            {

                //if there is a [number] included - get the numeber
                if (int.TryParse(varInBracketsMatch.Value, out parsedNumberInBrackets) && parsedNumberInBrackets < Dictionaries[dictionaryKey][key].Length && parsedNumberInBrackets >= 0)
                {
                    returnString += Dictionaries[dictionaryKey][key][parsedNumberInBrackets];
                    success = true;
                }
                else
                {
                    returnString += "{" + key + "}";
                }
            }
            else
            {
                //Try get the first element of the string.
                try
                {
                    returnString += Dictionaries[dictionaryKey][key][0];
                    success = true;
                }
                catch (IndexOutOfRangeException e)
                {

                    Debug.LogError("SheetManager: " + dictionaryKey + ":" + key + " is null or invalid; " + e.Message);
                    success = false;
                }
            }
        }
        else
        {
            returnString += "{" + key + "}";
        }

        return returnString;
    }


}

/*
 * Stores one music theme as an asset created in the editor, holding a display name, a preview
 * sprite and an SFXData set, all read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "newMusicTheme", menuName = "Themes/Music")]
public class MusicTheme : ScriptableObject
{
    [SerializeField]
    private string displayName;

    [PreviewSprite]
    [SerializeField]
    private Sprite previewSprite;

    [SerializeField]
    private SFXData sfxData;

    public string DisplayName
    {
        get { return displayName; }
    }

    public Sprite PreviewSprite
    {
        get { return previewSprite; }
    }

    public SFXData SFXData
    {
        get { return sfxData; }
    }
}

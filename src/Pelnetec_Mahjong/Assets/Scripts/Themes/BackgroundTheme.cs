/*
 * Stores one background theme as an asset created in the editor. It holds a display name, a
 * preview sprite, a parallax flag and optional two-colour gradient settings, all read-only at
 * runtime. SetupGradient copies the gradient colours and direction onto a material's shader
 * properties. It does not check GradientEnabled, so callers choose whether to apply it.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "newBackgroundTheme", menuName = "Themes/Background")]
public class BackgroundTheme : ScriptableObject
{
    [SerializeField]
    private string displayName;

    [PreviewSprite]
    [SerializeField]
    private Sprite previewSprite;
    
    [SerializeField]
    private bool parallax;

    [Header("Gradient")]
    [SerializeField]
    private bool gradientEnabled;
    [SerializeField]
    private Color startColor;
    [SerializeField]
    private Color endColor;
    [SerializeField]
    [Range(-1.0f, 1.0f)]
    private float direction;

    public string DisplayName
    {
        get { return displayName; }
    }

    public string TextureName
    {
        // Returns the preview sprite's asset name, so previewSprite must be assigned.
        get { return previewSprite.name; }
    }

    public bool Parallax
    {
        get { return parallax; }
    }

    public Sprite PreviewSprite
    {
        get { return previewSprite; }
    }
    
    public bool GradientEnabled
    {
        get { return gradientEnabled; }
    }

    public Color StartColor
    {
        get { return startColor; }
    }

    public Color EndColor
    {
        get { return endColor; }
    }

    public float Direction
    {
        get { return direction; }
    }

    public void SetupGradient(Material material)
    {
        material.SetColor("_StartColor", StartColor);
        material.SetColor("_EndColor", EndColor);
        material.SetFloat("_DirectionY", Direction);
    }
}

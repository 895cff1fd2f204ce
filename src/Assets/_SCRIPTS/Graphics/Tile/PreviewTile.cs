using UnityEngine;

/// <summary>
/// Script that manages a preview tile.
/// Fading and effect: PreviewStackAnimator.cs
/// </summary>
public class PreviewTile : MonoBehaviour
{
    [HideInInspector]
    public SpriteRenderer SpriteRenderer;

    private void Awake()
    {
        // The renderer is cached here, so SetSortingOrder, SetSprite and SetRemoved must not be
        // called before Awake has run on this object.
        this.SpriteRenderer = this.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Sets a sorting order for the SpriteRenderer component.
    /// Allows tiles to be drawn on top of each other.
    /// </summary>
    public void SetSortingOrder(int order)
    {
        this.SpriteRenderer.sortingOrder = order;
    }

    /// <summary>
    /// Changes appearance of the preview tile's sprite.
    /// </summary>
    public void SetSprite(int level)
    {
        this.SpriteRenderer.sprite = ResourceManager.Instance.GetPreviewTile(level);
    }
    public void SetRemoved(bool value)
    {
        // A removed tile stays visible at 30% opacity with no tint, and passing false restores
        // full opacity.
        if (value) this.SpriteRenderer.color = new Color(1f, 1f, 1f, 0.3f); else this.SpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
    }
}

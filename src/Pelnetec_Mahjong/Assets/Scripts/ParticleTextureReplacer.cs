/*
 * Keeps this particle renderer's texture matching the current tile theme. Each enable copies
 * ThemeManager's TileTexture onto the material, and the first call that finds a ThemeManager
 * subscribes Refresh to TileThemeChanged.
 */
using UnityEngine;

public class ParticleTextureReplacer : MonoBehaviour
{
    private ParticleSystemRenderer psRenderer;

    private bool initialized;

    private void Awake()
    {
        psRenderer = GetComponent<ParticleSystemRenderer>();
    }

    private void Start()
    {
        Initialize();
    }

    private void OnDestroy()
    {
        SingletonBehaviour<ThemeManager>.Instance.TileThemeChanged -= Refresh;
        // Reading material gives this renderer its own copy of the material, which is destroyed
        // together with this component.
        Destroy(psRenderer.material);
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Initialize()
    {
        if (SingletonBehaviour<ThemeManager>.Instance == null || initialized)
            return;

        ThemeManager.Instance.TileThemeChanged += Refresh;

        initialized = true;
    }

    private void Refresh()
    {
        if (SingletonBehaviour<ThemeManager>.Instance == null)
            return;

        Initialize();
        psRenderer.material.mainTexture = SingletonBehaviour<ThemeManager>.Instance.TileTexture;
    }
}

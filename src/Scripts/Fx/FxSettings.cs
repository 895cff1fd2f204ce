/*
 * Editor-created asset holding prefab references for tile effects, a glow sprite and several
 * particle systems, plus a victory particle effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "newAchievementSettings", menuName = "GameData/Fx Settings")]
public class FxSettings : ScriptableObject {
    [Header("Tile Effects")]
    public SpriteRenderer   TileGlowPrefab;
    public ParticleSystem    TileRemoveFxPrefab;
    public ParticleSystem    TileSpawnFxPrefab;
    public ParticleSystem    TileHintFxPrefab;
    public ParticleSystem    TileTrailFxPrefab;
    public ParticleSystem    TileLastRemovedFxPrefab;

    [Header("Generic Effects")]
    public ParticleSystem    VictoryFxPrefab;
}

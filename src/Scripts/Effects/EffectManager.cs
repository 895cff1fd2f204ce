/*
 * Sets up the tile particle effects at Awake and hands them out. Glow sprites, hint effects and
 * trail effects come from pools that start with two instances. Spawn, remove, last-remove and
 * victory effects are single stopped instances that are moved and replayed. Hint and trail effects
 * are parented under their target and play at its origin. Each pool's reuse condition decides when
 * an instance can be handed out again, so detaching an effect from its target helps free it.
 */
using UnityEngine;

public class  EffectManager : SingletonBehaviour<EffectManager> {

    [SerializeField]
    FxSettings fxSettings;

    [SerializeField]
    Transform uiRoot;

    ObjectPool tileGlowPool;

    ParticleSystem tileRemoveFx;
    ParticleSystem tileLastRemoveFx;
    ParticleSystem tileSpawnFx;

    GenericBehaviourPool<ParticleSystem> tileHintFxPool;
    GenericBehaviourPool<ParticleSystem> tileTrailFxPool;

    public ParticleSystem VictoryFx {
        get; private set;
    }


    public override void Awake() {
        base.Awake();

        tileGlowPool = new ObjectPool(fxSettings.TileGlowPrefab.gameObject, transform, 2, true);

        tileHintFxPool = new GenericBehaviourPool<ParticleSystem>(fxSettings.TileHintFxPrefab, transform, 2, true);
        tileTrailFxPool = new GenericBehaviourPool<ParticleSystem>(fxSettings.TileTrailFxPrefab, transform, 2, true);

        // A trail is reused only when it has no live particles and has been detached from its
        // target.
        tileTrailFxPool.SetReuseCondition(x => x.particleCount == 0 && x.transform.parent == null);
        // Since && binds tighter than ||, a hint is reused when it has neither particles nor
        // emission, or when it is detached, or when it is inactive in the hierarchy.
        tileHintFxPool.SetReuseCondition(x => x.particleCount == 0 && !x.isEmitting || x.transform.parent == null || !x.gameObject.activeInHierarchy);

        tileSpawnFx = InstantiateAndStop(fxSettings.TileSpawnFxPrefab, transform);
        tileRemoveFx = InstantiateAndStop(fxSettings.TileRemoveFxPrefab, transform);
        tileLastRemoveFx = InstantiateAndStop(fxSettings.TileLastRemovedFxPrefab, transform);

        // The victory effect sits under the UI root, while the others sit under this object.
        VictoryFx = InstantiateAndStop(fxSettings.VictoryFxPrefab, uiRoot);

    }

    ParticleSystem InstantiateAndStop(ParticleSystem prefab, Transform parent) {
        ParticleSystem ps = Instantiate(prefab, parent);
        // Stopped right after creation so that the effect does not play until it is first
        // positioned.
        ps.Stop();
        return ps;
    }

    public SpriteRenderer GetTileGlow() {
        return tileGlowPool.Spawn().GetComponent<SpriteRenderer>();
    }

    public void PlayRemoveFx(Vector3 position, bool last = false) {
        // Each kind has one instance, so a second removal moves and restarts the same effect
        // instead of adding another.
        if(last) {
            tileLastRemoveFx.transform.position = position;
            tileLastRemoveFx.Play();
        } else {
            tileRemoveFx.transform.position = position;
            tileRemoveFx.Play();
        }
    }

    public void PlaySpawnFx(Transform target) {
        tileSpawnFx.transform.position = target.position;
        tileSpawnFx.Play();
    }

    public ParticleSystem PlayTileTrailFx(Transform target) {
        ParticleSystem ps = tileTrailFxPool.Spawn();
        ps.transform.SetParent(target);
        ps.transform.localPosition = Vector3.zero;
        ps.Play();
        return ps;
    }

    public ParticleSystem PlayTileHintFx(Transform target) {
        ParticleSystem ps = tileHintFxPool.Spawn();
        ps.transform.SetParent(target);
        ps.transform.localPosition = Vector3.zero;
        ps.Play();
        return ps;
    }
}

/*
 * Animates a removed tile flying to meet its partner, and decides which side each tile of a pair
 * should take. The coroutine moves the tile along a curve to the pair's midpoint, offset by half
 * the theme's neighbour spacing so the two tiles end side by side. Along the way it fades in a
 * glow and fires the removal effect and sounds at set points. Stop ends the flight early and
 * leaves the tile active, which Tile.Undo relies on.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TileAnimation : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer tileShadow;

    private float duration = 0.75f;
    private Vector3 startPosition;
    private SpriteRenderer[] sprites;

    bool stopped = false;

    ParticleSystem trailParticles;

    // Use this for initialization
    private void Start()
    {
        // The flight starts from this position, taken at Start, not from wherever the tile is when
        // the animation begins.
        startPosition = transform.position;
        sprites = GetComponentsInChildren<SpriteRenderer>();
    }

    // Update is called once per frame
    private void Update()
    {}

    public IEnumerator AnimationCoroutine(Vector3 targetPosition, bool last = false)
    {
        trailParticles = SingletonBehaviour<EffectManager>.Instance.PlayTileTrailFx(transform);

        bool removeFxPlayed = false;
        bool collectSoundPlayed = false;
        stopped = false;

        float t1 = 0.0f;
        float t2 = 0.0f;

        Vector3 originalPosition = transform.position;

        // Both tiles aim for the same midpoint, and the half-spacing offset applied below pulls
        // them apart. For example, from (0, 0) toward (4, 0) with spacing 1, the right-moving tile
        // ends at x = 1.5 and its partner at x = 2.5.
        Vector3 finalPosition = Vector3.Lerp(startPosition, targetPosition, 0.5f);
        finalPosition.z = 0f;
        startPosition.z = 0f;

        float xOffset = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.NeighbourOffset.x;
        xOffset /= 2f;

        var direction = (finalPosition - startPosition).normalized;
        bool mirror = false;
        int spriteOrderOffset = 20000;
        float distance = Vector3.Distance(startPosition, finalPosition);

        SpriteRenderer tileGlow = SingletonBehaviour<EffectManager>.Instance.GetTileGlow();
        tileGlow.transform.parent = transform;
        tileGlow.transform.localPosition = Vector3.zero;
        tileGlow.color = new Color(1, 1, 1, 0);
        tileGlow.sprite = SingletonBehaviour<ThemeManager>.Instance.GetTileSprite(42);

        var particlePosition = Vector3.Lerp(startPosition, targetPosition, 0.5f);
        // Tiles moving right, or straight up, flip the offset and the curve side and sort 10000
        // above their base order. The other tile sorts 20000 above, so the left-moving tile draws
        // on top.
        if (direction.x > 0f || (direction.x == 0f && direction.y > 0))
        {
            xOffset = -xOffset;
            mirror = true;
            spriteOrderOffset = 10000;

            particlePosition.x += SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.FrontArea.position.x;
        }
        else
        {
            particlePosition.x += SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.FrontArea.position.x;
        }


        int maxSortingOrder = 0;
        foreach (var sprite in sprites)
        {
            if(sprite == tileShadow)
            {
                continue;
            }

            sprite.sortingOrder += spriteOrderOffset;
            if (sprite.sortingOrder > maxSortingOrder)
            {
                maxSortingOrder = sprite.sortingOrder;
            }
        }
        // The shadow keeps its sorting order, and the glow sorts just above the highest remaining
        // sprite.
        tileGlow.sortingOrder = maxSortingOrder + 1;

        finalPosition.x += xOffset;
        // t1 runs from 0 to 1 over duration (0.75 s). t2 starts once t1 passes 0.75 and moves
        // twice as fast, so the loop lasts about 0.56 + 0.375 s. After t1 finishes, the tile holds
        // at its end point.
        while ((t1 <= 1 || t2 <= 1) && !stopped)
        {
            if (t1 <= 1)
            {

                t1 += (Time.deltaTime / duration);
            }

            if (t1 > 0.75f && t2 <= 1)
            {
                t2 += Time.deltaTime * 2f / duration;
            }

            // Movement and glow alpha both ease with t1 squared. Mirrored tiles pass the left
            // vector and the others pass right, with 0.5 plus half the travel distance as the last
            // argument.
            transform.position = Utils.SineTowards(startPosition, finalPosition, Mathf.Clamp01(t1 * t1), mirror ? Vector3.left : Vector3.right, 0.5f + distance / 2f);
            tileGlow.color = new Color(1, 1, 1, t1 * t1);

            // Each effect fires once: the removal effect at t1 0.9, then the collect sound after
            // 0.98. When last is set, the final-pair sound plays before the collect sound.
            if(t1 >= 0.9f && !removeFxPlayed)
            {
                removeFxPlayed = true;
                SingletonBehaviour<EffectManager>.Instance.PlayRemoveFx(particlePosition, last);
            }

            if (t1 > 0.98f && !collectSoundPlayed)
            {
                if (last)
                {
                    AudioPlayer.PlaySound(PersistentSingleton<ResourceManager>.Instance.SFXSettings.FinalPairCollected);
                }

                AudioPlayer.PlaySound(PersistentSingleton<ResourceManager>.Instance.SFXSettings.TileCollected);
                collectSoundPlayed = true;
            }
            
            yield return null;
        }

        // Detached so the trail can keep playing after the tile is deactivated.
        trailParticles.transform.SetParent(null);

        if (!stopped)
        {
            gameObject.SetActive(false);
        }

        // Restores the position the tile had when the coroutine began, and hides the borrowed
        // glow.
        transform.position = originalPosition;
        tileGlow.gameObject.SetActive(false);
    }

    public void Stop()
    {
        stopped = true;
    }

    public static int[] GetAnimationDirections(TileData tile1, TileData tile2)
    {
        int[] directions = new int[2] {1, 1};
        TileData[] tiles = new TileData[2] {tile1, tile2};
        // A tile counts as an edge tile here when neither side has an unremoved neighbour. Whether
        // a neighbour is being processed is not checked.
        bool[] edgeTiles = new bool[2] { tile1.leftNeighbours.Count(s => !s.isRemoved) == 0 && tile1.rightNeighbours.Count(s => !s.isRemoved) == 0,
            tile2.leftNeighbours.Count(s => !s.isRemoved) == 0 && tile2.rightNeighbours.Count(s => !s.isRemoved) == 0};
        
        // Returns +1 or -1 for each tile. With two edge tiles, the one with the larger x gets +1:
        // x 6 and 2 give {1, -1}, and equal x gives {-1, 1}. With no edge tile, each tile gets +1
        // if its right side is free. With one edge tile, the other tile decides by its right side
        // and the edge tile takes the opposite sign.
        if (edgeTiles[0] && edgeTiles[1])
        {
            if (tile1.position.x > tile2.position.x)
            {
                directions[0] = 1; directions[1] = -1; return directions;
            }
            else
            {
                directions[0] = -1; directions[1] = 1; return directions;
            }
        } else if (!edgeTiles[0] && !edgeTiles[1])
        {
            for (int i = 0; i < 2; i++)
            {
                if (tiles[i].rightNeighbours.Count(s => !s.isRemoved) == 0)
                {
                    directions[i] = 1;
                }
                else directions[i] = -1;
            }
            return directions;
        } else
        {
            for (int i = 0; i < 2; i++)
            {
                if (!edgeTiles[i])
                {
                    if (tiles[i].rightNeighbours.Count(s => !s.isRemoved) == 0)
                    {
                        directions[i] = 1;
                        directions[(i + 1) % 2] = -1;
                        return directions;
                    }
                    else
                    {
                        directions[i] = -1;
                        directions[(i + 1) % 2] = 1;
                        return directions;
                    }
                }
            }
        }

        return directions;
    }
}

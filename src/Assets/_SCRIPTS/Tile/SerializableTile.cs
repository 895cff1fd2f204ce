/*
 * Converts a TileData to and from a flat serializable form. The position vector becomes a
 * three-element float array, and the removal, processing, pairId and id fields are copied across.
 * ToTileData reads position[0..2] back into a Vector3, so the array needs at least three values.
 */
using System;

[Serializable]
public class SerializableTile
{
    public float[] position;
    public bool isRemoved;
    public bool isBeingProcessed;
    public int id;
    public int pairId = -1;
    
    public SerializableTile(TileData tileData)
    {
        this.position = new[] { tileData.position.x, tileData.position.y, tileData.position.z };
        this.isRemoved = tileData.isRemoved;
        this.isBeingProcessed = tileData.isBeingProcessed;
        this.pairId = tileData.pairId;
        this.id = tileData.id;
    }

    public TileData ToTileData()
    {
        return new TileData(new UnityEngine.Vector3(this.position[0], this.position[1], this.position[2]))
        {
            isRemoved = this.isRemoved,
            isBeingProcessed = this.isBeingProcessed,
            pairId = this.pairId,
            id = this.id
        };
    }
}

using DalraTorCore.SaveLoadSystem;

/// <summary>
/// Container for data related to a stack.
/// </summary>
public class StackData
{
    public int Index;
    public string Name;
    public int CategoryIndex;

    private bool blockCountAssigned;
    private int blockCount;

    /// <summary>
    /// Amount of tiles in a stack
    /// </summary>
    public int BlockCount
    {
        get
        {
            // The tile count is loaded from ResourceManager on first read and cached, so later
            // changes to Index do not refresh it.
            if (this.blockCountAssigned)
            {
                return blockCount;
            }
            blockCountAssigned = true;
            return blockCount = ResourceManager.Instance.GetStackTileCount(this.Index);
        }
    }

    /// <summary>
    /// Stack statistics.
    /// </summary>
    public StackStats Stats
    {
        get
        {
            // The stats are read from SaveManager on every access and are not cached.
            return SingletonBehaviour<SaveManager>.Instance.GetSavedStackStats(this.Index);
        }
    }

}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container for data related to category.
/// </summary>
[CreateAssetMenu(fileName = "CategorySettings", menuName = "GameData/CategorySettings")]
public class CategorySettings : ScriptableObject
{
    /// <summary>
    /// Amount of stacks in each category.
    /// </summary>
    public List<int> CategoryCounts;

    /// <summary>
    /// Which index in stack list should a category start from.
    /// Example: [0, 3, 7] -> first category starts with zero stack in the list, second category starts with 3rd stack and 3rd category with 7th stack.
    /// </summary>
    public List<int> CategoryStartIndexes;
}

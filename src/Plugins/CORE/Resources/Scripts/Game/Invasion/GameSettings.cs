/*
 * Asset with two game flags, created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/Game Settings", fileName = "GameSettings")]
public class GameSettings : ScriptableObject
{
    public bool IsDemo;
    public bool SimulateNoConnection;
}

/*
 * Editor-created asset that collects SFXData references, one field per named game or interface
 * event, so a single asset can assign all those sounds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GlobalSettings", menuName = "Game Data/SFXSettings")]
public class SFXSettings : ScriptableObject {
    public SFXData FinalPairCollected;
    public SFXData HintUsed;
    public SFXData NoMoreMoves;
    public SFXData ReshuffleUsed;
    public SFXData StackSolved;
    public SFXData TileCollected;
    public SFXData TileSpawned;
    public SFXData UIButtonOver;
    public SFXData UIButtonPressed;
    public SFXData UILevelUp;
    public SFXData UIScrollBarMovement;
    public SFXData UIStackSelected;
    public SFXData UIXPgain;
    public SFXData UndoUsed;
    public SFXData TileMatched;
    public SFXData TileSelected;
    public SFXData Fireworks;
}

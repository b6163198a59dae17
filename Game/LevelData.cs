/*
 * Per-level settings: win requirements, opponent counts by size and their difficulty, bumpers,
 * arena size, color and icy flag.
 */
using UnityEngine;

public class LevelData : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector, so only code sets it.
    /// </summary>
    [HideInInspector] public int RequiredEliminations;
    public int RequiredWins;
    public float OponentsDifficulty;
    public int TinyOponents;
    public int SmallOponents;
    public int NormalOponents;
    public int LargeOponents;
    public int Bumpers;
    public int ArenaSize;
    public Color ArenaColor = Color.white;
    public int AvgOponentsUpgradeLevel;
    public bool IsIcy;
}

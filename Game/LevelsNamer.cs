/*
 * Renames each direct child, in order, "Arena 1", "Arena 2" and so on.
 */
using UnityEngine;

public class LevelsNamer : MonoBehaviour
{
    public void NameChildLevels()
    {
        int i = 1;
        foreach (Transform level in transform)
        {
            level.name = "Arena " + i;
            i++;
        }
    }
}

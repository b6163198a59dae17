/*
 * Gives each competitor a display name and spawns its nickname overlay. Bots draw names from
 * BotNames, recorded in the static InGameNames to limit repeats within a match, and NewMatch
 * resets that list. UpdateName changes the name and the overlay once it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerName : MonoBehaviour
{
    public static List<string> InGameNames;
    [SerializeField] private GameObject _nicknameOverlayPrefab;
    public string Name;
    public bool IsBot;
    public string[] BotNames;
    private NicknameOverlay _overlay;

    private void Awake()
    {
    }

    void Start()
    {
        // Only bots get a generated name; others keep the serialized Name.
        if (IsBot)
            Name = GetNewName(BotNames);

        _overlay = Instantiate(_nicknameOverlayPrefab).GetComponent<NicknameOverlay>();
        _overlay.Target = this;
        _overlay.Init();
    }

    public static void NewMatch()
    {
        InGameNames = new List<string>();
    }

    public void UpdateName(string name)
    {
        Name = name;
        if (_overlay != null)
        {
            _overlay.UpdateName(name);
        }
    }

    private static string GetNewName(string[] possibleNames)
    {
        // There is a 25% chance of a generic "Player N" with N from 1000 to 9998; these names are
        // not recorded in InGameNames.
        var isBaseName = UnityEngine.Random.value < 0.25f;

        if (isBaseName)
        {
            return $"Player {UnityEngine.Random.Range((int) Mathf.Pow(10, 3), (int) Mathf.Pow(10, 4) - 1)}";
        }
        // Created lazily in case NewMatch has not run yet.
        if (InGameNames == null)
        {
            InGameNames = new List<string>();
        }

        string name = possibleNames[UnityEngine.Random.Range(0, possibleNames.Length)];
        // Up to 200 redraws; if every name is taken, the last draw is accepted as a duplicate.
        int i = 200;
        while (InGameNames.Contains(name) && i-- > 0)
        {
            name = possibleNames[UnityEngine.Random.Range(0, possibleNames.Length)];
        }

        InGameNames.Add(name);
        return name;
    }

    void Update()
    {
    }
}

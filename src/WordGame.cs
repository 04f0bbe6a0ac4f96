using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the word pickup: the letter it gives, picked when the pickup is enabled among the letters
/// of the daily word that are still missing.
/// </summary>
public class WordGame : MonoBehaviour
{
    [HideInInspector]
    public char Character;

    void OnEnable()
    {
        string word = GameSettings.Instance.DailyWord;
        string collected = GameSettings.Instance.collectedLetters;
        List<int> missing = new List<int>();
        for (int i = 0; i < word.Length; i++)
        {
            if (collected[i] != word[i])
            {
                missing.Add(i);
            }
        }
        // A completed word closes the word game, so no word pickup is placed then; the letter is
        // kept as it was.
        if (missing.Count > 0)
        {
            Character = word[missing[Random.Range(0, missing.Count)]];
        }
    }
}

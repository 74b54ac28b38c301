/*
 * Shows the housing object for the player's latest unlocked age. AgeHousing entries are matched by
 * index to the age resource list.
 */
using System.Collections;
using UnityEngine;

public class Housing : MonoBehaviour
{
    public GameObject[] AgeHousing;

    /// <summary>
    /// The housing for current age
    /// </summary>
    public GameObject CurrentHousing
    {
        get
        {
            return GetHousing(Game.Instance.Incremental.LastUnlockedAge());
        }
    }

    public Transform CurrentDinoReference
    {
        get
        {
            return CurrentHousing.transform.FindRecursive("MP_Dino");
        }
    }

    public Camera CurrentDinoStartCamera
    {
        get
        {
            return CurrentDinoReference.GetComponentInChildren<Camera>(true);
        }
    }

    /// <summary>
    /// Waits one frame at a time until the game reports ready, because the unlock state is read
    /// from it.
    /// </summary>
    IEnumerator Start()
    {
        while (!Game.Instance.Ready) yield return null;

        ShowCurrentHousing();
    }

    /// <summary>
    /// Show only the housing of the last unlocked age
    /// </summary>
    public void ShowCurrentHousing()
    {
        // Example with four ages and the first two unlocked: index 0 stays hidden because its next
        // age is unlocked. Index 1 is shown. From index 2 on, anyNextActive is true, so the rest
        // stay hidden.
        var anyNextActive = false;
        for (int i = 0; i < AgeHousing.Length; i++)
        {
            var noNextUnlocked = i + 1 >= ResourceList<Age, Ages>.List.Length || !Game.Instance.Incremental.AgeUnlocked(ResourceList<Age, Ages>.List[i + 1]);
            AgeHousing[i].SetActive(!anyNextActive && noNextUnlocked);
            anyNextActive = noNextUnlocked;
        }
    }

    /// <summary>
    /// Returns null when the age is not in the list or has no housing entry.
    /// </summary>
    public GameObject GetHousing(Age age)
    {
        var i = System.Array.IndexOf(ResourceList<Age, Ages>.List, age);
        if (i >= 0 && i < AgeHousing.Length)
        {
            return AgeHousing[i];
        }

        return null;
    }
}

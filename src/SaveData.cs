/*
 * JsonUtility payload holding only the player's world position.
 */
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public Vector3 playerLocation;
}

/*
 * Saves and restores the position of the object tagged Player as JSON in saveData.json under the
 * persistent data path. Start builds that path and loads; when no file exists yet, loading writes
 * one from the current position instead.
 */
using System.IO;
using UnityEngine;

public class SaveController : MonoBehaviour
{
    private string saveLocation;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        saveLocation = Path.Combine(Application.persistentDataPath, "saveData.json");
        LoadGame();
    }

    public void SaveGame()
    {
        SaveData save = new SaveData();
        // An active object tagged Player must exist here.
        save.playerLocation = GameObject.FindGameObjectWithTag("Player").transform.position;

        string json = JsonUtility.ToJson(save);
        File.WriteAllText(saveLocation, json);
    }

    public void LoadGame()
    {
        if (File.Exists(saveLocation))
        {
            string json = File.ReadAllText(saveLocation);
            SaveData save = JsonUtility.FromJson<SaveData>(json);
            GameObject.FindGameObjectWithTag("Player").transform.position = save.playerLocation;
        }
        else
        {
            SaveGame();
        }
    }
}

/*
 * Stores two parallel string arrays as pretty-printed JSON in one file under the platform's
 * persistent data folder, and loads or deletes that file on request. Awake sets the path that
 * every other method uses, so it must run first.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SaveData
{
    public string[] textInputs;
    public string[] timeInputs;
}

public class SaveManager : MonoBehaviour
{
    private string filePath;

    void Awake()
    {
        // Construct the persistent file path
        filePath = Path.Combine(Application.persistentDataPath, "SavefileNames.json");
        Debug.Log("Save file path: " + filePath);
    }

    public void Save(string[] texts, string[] timeStamps)
    {
        SaveData data = new SaveData
        {
            textInputs = texts,
            timeInputs = timeStamps
        };

        // The true flag pretty-prints the JSON, and WriteAllText replaces any existing file in
        // full.
        string json = JsonUtility.ToJson(data, true);
        File.WriteAllText(filePath, json);
        Debug.Log("Data saved to SavefileNames.json: " + json);
    }

    public SaveData Load()
    {
        if (File.Exists(filePath))
        {
            string json = File.ReadAllText(filePath);
            // JsonUtility fills the public array fields of a new SaveData, and an array missing
            // from the JSON stays null.
            SaveData data = JsonUtility.FromJson<SaveData>(json);
            Debug.Log("Data loaded from SavefileNames.json: " + json);
            return data;
        }
        else
        {
            Debug.LogWarning("Save file SavefileNames.json not found.");
            // Callers get null when there is no file, so they must check before reading the
            // arrays.
            return null;
        }
    }
    
    [ContextMenu("Delete All Saved Text Data")]
    public void DeleteAllSavedTextData()
    {
        if (File.Exists(filePath))
        {
            // Only the file is removed; the UI that shows the data is left untouched.
            File.Delete(filePath);
            Debug.Log("All saved text data deleted from " + filePath);
        }
        else
        {
            Debug.LogWarning("No saved text data file found to delete.");
        }
    }
}

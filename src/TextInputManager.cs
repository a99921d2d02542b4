/*
 * Keeps a row of input fields and matching timestamp labels in step with two tracking arrays, and
 * passes those arrays to SaveManager to save, load or delete them. Start sizes the arrays from
 * inputFields and then loads any saved data. RefreshTimestamp copies one field's text and stamps
 * the current local time. Only these copied values are written out by SaveTexts. The clear methods
 * empty both the UI and the tracking arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TextInputManager : MonoBehaviour
{
    public SaveManager saveManager; // Drag your SaveManager object here in Inspector
    public InputField[] inputFields; // For user typing
    public Text[] timeFields;        // For timestamp display
    private string[] currentTexts;   // Track current texts
    private string[] currentTimestamps; // Track current timestamps

    void Start()
    {
        if (saveManager == null)
        {
            Debug.LogError("SaveManager is not assigned in the Inspector.");
            return;
        }

        // The arrays must exist before LoadTexts writes into them. When no SaveManager is set,
        // Start returns before this point and both arrays stay null.
        InitializeTrackingArrays();
        LoadTexts(); // Load saved data on start
    }

    private void InitializeTrackingArrays()
    {
        // Both arrays take the length of inputFields, and the same index is also used for
        // timeFields.
        currentTexts = new string[inputFields.Length];
        currentTimestamps = new string[inputFields.Length];
    }

    public void RefreshTimestamp(int index)
    {
        if (index >= 0 && index < inputFields.Length)
        {
            // Local time, as day.month.year followed by 24-hour hours:minutes.
            string currentTimestamp = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            // Field text is copied only here, so edits made after the last refresh of an entry are
            // not saved.
            currentTexts[index] = inputFields[index].text;
            currentTimestamps[index] = currentTimestamp;

            // Show timestamp in UI
            if (timeFields[index] != null)
            {
                timeFields[index].text = currentTimestamp;
            }
            
            Debug.Log($"Refreshed timestamp for entry {index}: {currentTimestamp}");
        }
        else
        {
            Debug.LogWarning($"Invalid index {index}. Cannot refresh timestamp.");
        }
    }

    public void SaveTexts()
    {
        // Saves the tracking arrays, not the live field text. Entries that were never refreshed or
        // loaded are still null when passed.
        saveManager.Save(currentTexts, currentTimestamps);
        Debug.Log("Texts and timestamps saved.");
    }

    public void LoadTexts()
    {
        // The ?. lets this be called even without a SaveManager. A null result, from a missing
        // file or an unset manager, goes to the else branch.
        SaveData data = saveManager?.Load();
        if (data != null && data.textInputs != null && data.timeInputs != null)
        {
            // The loop stops at the shorter of inputFields and the saved texts. With 5 fields and
            // 3 saved texts, entries 0 to 2 are filled, and entries 3 and 4 keep their current
            // values.
            for (int i = 0; i < inputFields.Length && i < data.textInputs.Length; i++)
            {
                // Load user text
                if (inputFields[i] != null)
                {
                    inputFields[i].text = data.textInputs[i];
                    currentTexts[i] = data.textInputs[i];
                    Debug.Log($"Assigned '{data.textInputs[i]}' to input field {i}");
                }

                // Load timestamp
                if (timeFields[i] != null)
                {
                    // The timestamp is loaded even when the matching input field slot is null.
                    timeFields[i].text = data.timeInputs[i];
                    currentTimestamps[i] = data.timeInputs[i];
                    Debug.Log($"Assigned timestamp '{data.timeInputs[i]}' to time field {i}");
                }
            }
        }
        else
        {
            Debug.LogWarning("No data to load or loaded data is empty.");
        }
    }

    public void ClearUIFields()
    {
        // Clear all input fields
        for (int i = 0; i < inputFields.Length; i++)
        {
            if (inputFields[i] != null)
            {
                inputFields[i].text = "";
            }
        }
        
        // Clear all time fields
        for (int i = 0; i < timeFields.Length; i++)
        {
            if (timeFields[i] != null)
            {
                timeFields[i].text = "";
            }
        }
        
        // Clear tracking arrays
        for (int i = 0; i < currentTexts.Length; i++)
        {
            // Tracking entries become empty strings rather than null, so a later save writes empty
            // entries.
            currentTexts[i] = "";
            currentTimestamps[i] = "";
        }
        
        Debug.Log("UI fields have been cleared.");
    }

    // Additional method to both clear UI and delete saved data
    public void DeleteDataAndClearUI()
    {
        // Delete the saved file first
        if (saveManager != null)
        {
            // The file is deleted first. The UI is cleared even when no SaveManager is assigned.
            saveManager.DeleteAllSavedTextData();
        }
        
        // Then clear the UI
        ClearUIFields();
    }
}

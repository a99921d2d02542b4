using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Fills the dropdown with the fixed list and applies a choice as a fullscreen window at that size,
/// then reloads the active scene.
/// </summary>
public class TMPResolutionDropdown : MonoBehaviour
{
    public TMP_Dropdown resolutionDropdown;

    // Define your desired resolutions
    (int width, int height)[] availableResolutions = {
        (1280, 720),  // HD
        (1920, 1080), // Full HD
        (2560, 1440)  // QHD
    };

    private void Start()
    {
        // Clear existing options and populate with our resolutions
        resolutionDropdown.options.Clear();

        // Add options for each resolution
        for (int i = 0; i < availableResolutions.Length; i++)
        {
            string resolutionString = string.Format("{0} x {1}",
                availableResolutions[i].width,
                availableResolutions[i].height);
            resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(resolutionString));
        }

        // Find current resolution in our list and set dropdown value
        int currentResolutionIndex = -1;
        for (int i = 0; i < availableResolutions.Length; i++)
        {
            if (Screen.width == availableResolutions[i].width &&
                Screen.height == availableResolutions[i].height)
            {
                currentResolutionIndex = i;
                break;
            }
        }

        // If found, set the dropdown value to that index
        if (currentResolutionIndex != -1)
        {
            // The value is set before the listener is added, so this initial selection triggers no
            // resolution change or reload.
            resolutionDropdown.value = currentResolutionIndex;
        }
        else
        {
            // A size not in the list is shown as an extra last entry, so choosing any listed one,
            // the first too, is a change that applies it.
            resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(
                string.Format("{0} x {1}", Screen.width, Screen.height)));
            resolutionDropdown.value = availableResolutions.Length;
        }

        // Add listener for when dropdown value changes
        resolutionDropdown.onValueChanged.AddListener(ChangeResolution);
    }

    // Method to change resolution based on dropdown selection
    public void ChangeResolution(int index)
    {
        // The index follows the option order built above, which matches availableResolutions.
        var resolution = availableResolutions[index];

        // Set this as the "preferred" resolution to ensure restart uses it
        Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.FullScreenWindow);
        Debug.Log($"Resolution changed to: {resolution.width} x {resolution.height}");

        // Force scene reload with the new resolution
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}

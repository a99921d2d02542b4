/*
 * Rewrites a TextMeshPro label that holds a whole number of minutes into hours and minutes, such
 * as "1H 30M". Start and OnEnable both fetch the component if needed and then run the conversion.
 * Text that does not parse as an integer is left unchanged, and a warning is logged.
 */
using UnityEngine;
using TMPro;

public class MinutesToHoursConverter : MonoBehaviour
{
    private TextMeshProUGUI textComponent;
    
    void Start()
    {
        textComponent = GetComponent<TextMeshProUGUI>();
        
        if (textComponent != null)
        {
            ConvertMinutesToHoursMinutes();
        }
        else
        {
            Debug.LogError("TextMeshProUGUI component not found on this GameObject!");
        }
    }
    
    void OnEnable()
    {
        // Also update when the GameObject becomes active
        if (textComponent == null)
        {
            textComponent = GetComponent<TextMeshProUGUI>();
        }
        
        if (textComponent != null)
        {
            ConvertMinutesToHoursMinutes();
        }
    }
    
    private void ConvertMinutesToHoursMinutes()
    {
        // A label that already reads "1H 30M" fails the TryParse below, so text that was already
        // converted is never converted again.
        string currentText = textComponent.text;
        
        // Try to parse the current text as an integer (assuming it contains minutes)
        if (int.TryParse(currentText, out int totalMinutes))
        {
            int hours = totalMinutes / 60;  // Integer division gives full hours
            int minutes = totalMinutes % 60; // Modulo gives remaining minutes
            
            // Format the result
            string result = "";
            
            // Worked cases: 90 gives hours 1 and minutes 30, so "1H 30M". 120 gives "2H", with no
            // minute part. 45 gives "45M". Negative totals such as -90 give -1 and -30, which fail
            // both tests and fall through to "0M".
            if (hours > 0)
            {
                result += hours + "H";
                
                if (minutes > 0)
                {
                    result += " " + minutes + "M";
                }
            }
            else if (minutes > 0)
            {
                result = minutes + "M";
            }
            else
            {
                result = "0M";
            }
            
            textComponent.text = result;
        }
        else
        {
            Debug.LogWarning($"Could not parse '{currentText}' as a number on GameObject: {gameObject.name}");
        }
    }
}

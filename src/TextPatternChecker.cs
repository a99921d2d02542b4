/*
 * Turns a target object on or off depending on whether the texts shown on up to three objects
 * contain every value of any pattern written in the inspector. Patterns are parsed from a
 * multiline string into value arrays at Start, on each InvokeCheck, and on inspector edits during
 * play mode. A check reads the current texts, drops the empty ones and tests each pattern in turn.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class TextPatternChecker : MonoBehaviour
{
    [Header("Text GameObjects to Check")]
    [SerializeField] private GameObject textGO1;
    [SerializeField] private GameObject textGO2;
    [SerializeField] private GameObject textGO3;
    
    [Header("Target GameObject")]
    [SerializeField] private GameObject targetGO;
    
    [Header("Text Patterns")]
    [SerializeField] 
    [TextArea(5, 10)]
    [Tooltip("Enter patterns like: (5,13,19) or (5,19) - one per line")]
    private string textPatterns;
    
    /// <summary>
    /// One array per valid pattern line, each holding the trimmed values between the parentheses.
    /// </summary>
    private List<string[]> parsedPatterns = new List<string[]>();
    
    private void Start()
    {
        ParseTextPatterns();
    }
    
    private void ParseTextPatterns()
    {
        parsedPatterns.Clear();
        
        if (string.IsNullOrEmpty(textPatterns))
            return;
        
        // Split by lines and parse each pattern
        string[] lines = textPatterns.Split('\n');
        
        foreach (string line in lines)
        {
            // Trim also strips the carriage return left on each line when Windows line ends are
            // split on newline only.
            string trimmedLine = line.Trim();
            if (string.IsNullOrEmpty(trimmedLine))
                continue;
            
            // Parse patterns like (5,13,19) or (5,19)
            if (trimmedLine.StartsWith("(") && trimmedLine.EndsWith(")"))
            {
                // Lines not wrapped in parentheses are skipped silently. Example: ( 5, 13 ,19 )
                // gives 5, 13 and 19. An empty pair () gives a single empty value, which never
                // matches because empty texts are dropped from the current values.
                string innerContent = trimmedLine.Substring(1, trimmedLine.Length - 2);
                string[] values = innerContent.Split(',');
                
                // Trim each value
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = values[i].Trim();
                }
                
                parsedPatterns.Add(values);
            }
        }
    }
    
    private string GetTextFromGameObject(GameObject go)
    {
        if (go == null)
            return string.Empty;
        
        // Components are tried in the order TextMeshProUGUI, legacy UI Text, then world-space
        // TextMeshPro; the first one found wins, and an object with none counts as empty.
        TextMeshProUGUI tmpUGUI = go.GetComponent<TextMeshProUGUI>();
        if (tmpUGUI != null)
        {
            return tmpUGUI.text.Trim();
        }

        // Fallback for older Unity UI Text component
        UnityEngine.UI.Text unityText = go.GetComponent<UnityEngine.UI.Text>();
        if (unityText != null)
        {
            return unityText.text.Trim();
        }

        // Fallback for TextMeshPro if not a UI canvas element
        TextMeshPro tmpText = go.GetComponent<TextMeshPro>();
        if (tmpText != null)
        {
            return tmpText.text.Trim();
        }

        return string.Empty;
    }
    
    private List<string> GetCurrentTextValues()
    {
        List<string> currentValues = new List<string>();
        
        string value1 = GetTextFromGameObject(textGO1);
        string value2 = GetTextFromGameObject(textGO2);
        string value3 = GetTextFromGameObject(textGO3);
        
        // Empty texts are left out, so the list may hold fewer than three entries and only
        // non-empty values can satisfy a pattern.
        if (!string.IsNullOrEmpty(value1))
            currentValues.Add(value1);
        
        if (!string.IsNullOrEmpty(value2))
            currentValues.Add(value2);
        
        if (!string.IsNullOrEmpty(value3))
            currentValues.Add(value3);
        
        return currentValues;
    }
    
    private bool CheckPatternMatch()
    {
        List<string> currentValues = GetCurrentTextValues();
        
        if (currentValues.Count == 0)
            return false;
        
        // Check each pattern
        foreach (string[] pattern in parsedPatterns)
        {
            // A pattern matches when each of its values equals some current text exactly and
            // case-sensitively; order and extra texts do not matter, and a repeated value needs
            // only one copy. Example: texts 5, 13, 19 match (5,19) and (19,5,5) but not (5,20).
            bool allPatternValuesPresent = true;
            
            // Check if all values in the pattern are present
            foreach (string requiredValue in pattern)
            {
                if (!currentValues.Contains(requiredValue))
                {
                    allPatternValuesPresent = false;
                    break;
                }
            }
            
            // If this pattern matched, return true
            if (allPatternValuesPresent)
                return true;
        }
        
        return false;
    }
    
    [ContextMenu("Check Patterns")]
    public void InvokeCheck()
    {
        // Re-parse patterns in case they were changed in editor
        ParseTextPatterns();
        
        // Check if patterns match
        bool patternMatched = CheckPatternMatch();
        
        // Enable/disable target GameObject based on pattern match
        if (targetGO != null)
        {
            // The target is switched off when no pattern matches, not only switched on when one
            // does.
            targetGO.SetActive(patternMatched);
        }
        
        // Debug output
        List<string> currentValues = GetCurrentTextValues();
        // The texts are read again here for the log.
        Debug.Log($"Current text values: [{string.Join(", ", currentValues)}]");
        Debug.Log($"Pattern match: {patternMatched}");
        Debug.Log($"Target GameObject {(targetGO != null ? targetGO.name : "null")} set to: {patternMatched}");
    }
    
    // Update in Play Mode when inspector values change
    private void OnValidate()
    {
        // Outside play mode nothing is parsed here; Start and InvokeCheck parse before use.
        if (Application.isPlaying)
        {
            ParseTextPatterns();
        }
    }
}

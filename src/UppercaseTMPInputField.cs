using UnityEngine;
using TMPro;

/// <summary>
/// Automatically converts the text in a TMP_InputField to uppercase
/// when the value is changed.
/// </summary>
[RequireComponent(typeof(TMP_InputField))]
public class UppercaseTMPInputField : MonoBehaviour
{
    private TMP_InputField tmpInputField;

    private void Awake()
    {
        // Cache the component reference
        tmpInputField = GetComponent<TMP_InputField>();

        // Add listener for when the value changes at runtime
        tmpInputField.onValueChanged.AddListener(ConvertToUppercase);
    }

    private void ConvertToUppercase(string text)
    {
        // Convert the input text to uppercase
        tmpInputField.text = text.ToUpper();
    }

    private void OnDestroy()
    {
        // Clean up the listener to avoid memory leaks
        tmpInputField.onValueChanged.RemoveListener(ConvertToUppercase);
    }
}

using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Wraps each outermost bracketed span of the text in a colour tag, and reapplies it whenever the
/// text changes.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class ParenthesesHighlighter : MonoBehaviour
{
    [SerializeField]
    private Color highlightColor = new Color(0.35f, 0.7f, 1f);

    [SerializeField]
    [Tooltip("Delay in seconds before applying the highlight.")]
    private float highlightDelay = 0.01f;

    [SerializeField]
    [Tooltip("When enabled, applies highlighting after a short delay instead of instantly.")]
    private bool useDelayedHighlight = false;

    private TMP_Text _textComponent;
    /// <summary>
    /// True only while this component writes the text, so that write does not trigger another pass.
    /// </summary>
    private bool _suppressTextEvent;
    /// <summary>
    /// Keeps the last input and output so that text equal to our own output is reprocessed from the
    /// original instead of being tagged twice.
    /// </summary>
    private string _lastSourceText;
    private string _lastProcessedText;
    private Coroutine _delayedHighlightCoroutine;

    private void Awake()
    {
        // Get reference to the TextMeshPro component
        _textComponent = GetComponent<TMP_Text>();
    }

    private void OnEnable()
    {
        // Subscribe to text change events
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(HandleTextChanged);
        ApplyHighlight();
    }

    private void OnDisable()
    {
        // Unsubscribe from text change events
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(HandleTextChanged);
        CancelDelayedHighlight();
    }

    private void HandleTextChanged(Object changedObject)
    {
        // Skip if we're modifying the text internally or if it's a different text object
        if (_suppressTextEvent || !ReferenceEquals(changedObject, _textComponent))
        {
            return;
        }

        if (useDelayedHighlight)
        {
            // Cancelling first means rapid changes produce a single pass after the last change.
            CancelDelayedHighlight();
            _delayedHighlightCoroutine = StartCoroutine(DelayedHighlightCoroutine());
        }
        else
        {
            ApplyHighlight();
        }
    }

    private void CancelDelayedHighlight()
    {
        if (_delayedHighlightCoroutine != null)
        {
            StopCoroutine(_delayedHighlightCoroutine);
            _delayedHighlightCoroutine = null;
        }
    }

    private IEnumerator DelayedHighlightCoroutine()
    {
        yield return new WaitForSeconds(highlightDelay);
        ApplyHighlight();
        _delayedHighlightCoroutine = null;
    }

    private void ApplyHighlight()
    {
        string sourceText = _textComponent.text;

        // Avoid processing our own modified text
        if (sourceText == _lastProcessedText && _lastSourceText != null)
        {
            sourceText = _lastSourceText;
        }

        string highlightedText = AddHighlightTags(sourceText);

        _lastSourceText = sourceText;
        _lastProcessedText = highlightedText;

        // Output differs only when the text contains '(', so text without brackets is never
        // rewritten.
        if (highlightedText == sourceText)
        {
            return;
        }

        // Update text without triggering our event handler again
        _suppressTextEvent = true;
        _textComponent.text = highlightedText;
        _suppressTextEvent = false;
    }

    private string AddHighlightTags(string source)
    {
        // Build new text with highlight color tags around all parentheses pairs
        StringBuilder builder = new StringBuilder(source.Length + 16);

        // Create color tag with the highlight color
        string colorTag = "<color=#" + ColorUtility.ToHtmlStringRGBA(highlightColor) + ">";

        // Only the outermost pair is tagged, so "a (b (c)) d" becomes "a <color=#..>(b
        // (c))</color> d". A ')' with no open '(' stays plain text.
        int nestingDepth = 0;

        foreach (char character in source)
        {
            if (character == '(')
            {
                // Add color tag before opening bracket
                if (nestingDepth == 0)
                {
                    builder.Append(colorTag);
                }

                nestingDepth++;
                builder.Append(character);
            }
            else if (character == ')' && nestingDepth > 0)
            {
                builder.Append(character);
                nestingDepth--;

                // Add closing tag after closing bracket
                if (nestingDepth == 0)
                {
                    builder.Append("</color>");
                }
            }
            else
            {
                builder.Append(character);
            }
        }

        // Close any unclosed tags
        if (nestingDepth > 0)
        {
            // An unclosed '(' colours everything to the end of the text.
            builder.Append("</color>");
        }

        return builder.ToString();
    }
}

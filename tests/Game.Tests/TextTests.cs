/*
 * Tests for the text components: highlighters that wrap bracketed spans in a red color tag, a
 * minutes-to-hours label converter, a pattern checker that toggles a target, a save-backed name
 * and timestamp manager, an uppercase input field, keyboard-number labelling and a resolution
 * dropdown. Each test calls EngineLoop.Reset first, builds its objects with the Text helper, and
 * sets serialized fields through EngineLoop.SetField. It then drives frames with Step or Run and
 * asserts on the resulting text, logs, screen state or loaded scenes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TextTests
{
    /// <summary>
    /// Every highlighter test sets highlightColor to Color.red, whose full-alpha hex form is the
    /// value in this tag, so expected strings are built as Red + span + "&lt;/color&gt;".
    /// </summary>
    const string Red = "<color=#FF0000FF>";

    /// <summary>
    /// The returned list keeps filling as messages arrive, as (type, message) tuples, so tests can
    /// assert with Contains on an exact tuple after the code under test has run.
    /// </summary>
    static List<(LogType type, string message)> CaptureLogs()
    {
        var logs = new List<(LogType, string)>();
        Application.logMessageReceived += (message, stack, type) => logs.Add((type, message));
        return logs;
    }

    /// <summary>
    /// The name matters to some tests: it shows up in warning text and in the keyboardnumber
    /// lookup. Text is set only when the component is a TMP_Text or a legacy Text; any other
    /// component type gets none.
    /// </summary>
    static T Text<T>(string name, string text, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        var component = go.AddComponent<T>();
        if (component is TMP_Text tmp) tmp.text = text;
        if (component is Text legacy) legacy.text = text;
        return component;
    }

    [Fact]
    public void ParenthesesHighlighterTagsOutermostSpansOnEnableAndOnEachChange()
    {
        EngineLoop.Reset();
        var text = Text<TextMeshProUGUI>("Label", "a (b (c)) d )");
        // The object is made inactive before the highlighter is added so that highlightColor is
        // set before enabling, which is when the first highlight must happen.
        text.gameObject.SetActive(false);
        var highlighter = text.gameObject.AddComponent<ParenthesesHighlighter>();
        EngineLoop.SetField(highlighter, "highlightColor", Color.red);
        text.gameObject.SetActive(true);
        // Only the outermost span from "(" to its matching ")" is wrapped: the nested "(c)" stays
        // inside it, and the unmatched ")" after d is left alone.
        Assert.Equal($"a {Red}(b (c))</color> d )", text.text);

        // Re-enabling runs the highlight again on already tagged text; the result must not gain a
        // second pair of tags.
        text.gameObject.SetActive(false);
        text.gameObject.SetActive(true);
        Assert.Equal($"a {Red}(b (c))</color> d )", text.text);

        // An unclosed "(" is wrapped through to the end of the text, and text with no brackets
        // comes back unchanged.
        text.text = "x (y";
        Assert.Equal($"x {Red}(y</color>", text.text);
        text.text = "plain";
        Assert.Equal("plain", text.text);
    }

    [Fact]
    public void ParenthesesHighlighterWithDelayTagsOnlyTheLastChangeAfterTheDelay()
    {
        EngineLoop.Reset();
        var text = Text<TextMeshProUGUI>("Label", "");
        var highlighter = text.gameObject.AddComponent<ParenthesesHighlighter>();
        EngineLoop.SetField(highlighter, "highlightColor", Color.red);
        EngineLoop.SetField(highlighter, "useDelayedHighlight", true);
        EngineLoop.SetField(highlighter, "highlightDelay", 0.1f);

        text.text = "(first)";
        EngineLoop.Run(0.07f);
        text.text = "(second)";
        // Run totals 0.14 s since "(first)" but only 0.07 s since "(second)". The text is still
        // untagged, so the second change replaced the first change's pending highlight instead of
        // letting it fire.
        EngineLoop.Run(0.07f);
        Assert.Equal("(second)", text.text);
        // Once the full 0.1 s delay has passed after the last change, only that text is tagged.
        EngineLoop.Run(0.1f);
        Assert.Equal($"{Red}(second)</color>", text.text);
    }

    [Fact]
    public void UIParenthesesHighlighterTagsRoundAndSquareSpansOfLegacyTextInUpdate()
    {
        EngineLoop.Reset();
        var text = Text<Text>("Label", "(a [b]) c [d");
        text.gameObject.SetActive(false);
        var highlighter = text.gameObject.AddComponent<UIParenthesesHighlighter>();
        EngineLoop.SetField(highlighter, "highlightColor", Color.red);
        text.gameObject.SetActive(true);
        // Round and square brackets are both handled. "(a [b])" is one outer span with the square
        // pair inside it, and the unclosed "[d" is wrapped to the end.
        Assert.Equal($"{Red}(a [b])</color> c {Red}[d</color>", text.text);

        text.text = "e [f] g";
        EngineLoop.Run(0.1f);
        Assert.Equal($"e {Red}[f]</color> g", text.text);
        // Assigning the same raw text again must give the same single wrap, not a tag nested
        // inside the earlier one.
        text.text = "e [f] g";
        EngineLoop.Run(0.1f);
        Assert.Equal($"e {Red}[f]</color> g", text.text);

        // With delayHighlight on, the tag still appears within 0.1 s, and a text without brackets
        // stays untagged.
        EngineLoop.SetField(highlighter, "delayHighlight", true);
        text.text = "(h) i";
        EngineLoop.Run(0.1f);
        Assert.Equal($"{Red}(h)</color> i", text.text);
        text.text = "no brackets";
        EngineLoop.Run(0.1f);
        Assert.Equal("no brackets", text.text);
    }

    [Fact]
    public void MinutesToHoursConverterRewritesMinutesAndWarnsOnNonNumbers()
    {
        EngineLoop.Reset();
        var logs = CaptureLogs();
        // Worked values: 135 minutes gives "2H 15M". 60 drops the zero minutes to give "1H", and
        // 45 drops the zero hours to give "45M". "ten" cannot be parsed and is left as it is.
        var labels = new[] { "135", "60", "45", "ten" };
        var texts = Array.ConvertAll(labels, label => Text<TextMeshProUGUI>("Duration", label));
        foreach (var text in texts) text.gameObject.AddComponent<MinutesToHoursConverter>();
        // One frame is enough for every converter to rewrite its label.
        EngineLoop.Step();

        Assert.Equal(new[] { "2H 15M", "1H", "45M", "ten" }, Array.ConvertAll(texts, t => t.text));
        // The warning names the GameObject, which is why the helper gave every label the name
        // Duration.
        Assert.Contains((LogType.Warning, "Could not parse 'ten' as a number on GameObject: Duration"), logs);
    }

    [Fact]
    public void TextPatternCheckerTurnsTargetOnOnlyWhileOnePatternIsFullyShown()
    {
        EngineLoop.Reset();
        // The three sources use three different text component types. The leading and trailing
        // spaces in " 19 " must not stop it matching 19.
        var first = Text<TextMeshProUGUI>("First", " 19 ");
        var second = Text<Text>("Second", "7");
        var third = Text<TextMeshPro>("Third", "5");
        var target = new GameObject("Target");
        target.SetActive(false);
        var checker = new GameObject("Checker").AddComponent<TextPatternChecker>();
        EngineLoop.SetField(checker, "textGO1", first.gameObject);
        EngineLoop.SetField(checker, "textGO2", second.gameObject);
        EngineLoop.SetField(checker, "textGO3", third.gameObject);
        EngineLoop.SetField(checker, "targetGO", target);
        // Patterns come one per line, split on both CRLF and LF. The line that is not a pattern is
        // skipped, and spaces inside "( 19 , 5 )" are allowed.
        EngineLoop.SetField(checker, "textPatterns", "(5,13,19)\r\nnot a pattern\n( 19 , 5 )");
        EngineLoop.Step();

        // Shown 19, 7, 5: the pattern (19,5) is complete, though (5,13,19) lacks 13, so the target
        // turns on.
        checker.InvokeCheck();
        Assert.True(target.activeSelf);

        // Shown 19, 7, 13: both patterns now lack 5, so the target turns off.
        third.text = "13";
        checker.InvokeCheck();
        Assert.False(target.activeSelf);

        // Shown 19, 5, 13: every number of both patterns is present, and the target turns back on.
        second.text = "5";
        checker.InvokeCheck();
        Assert.True(target.activeSelf);
    }

    /// <summary>
    /// The fields are assigned before Step so the first frame's load finds them. Calling this a
    /// second time builds a fresh manager over the same data folder, which acts as a restart.
    /// </summary>
    static TextInputManager BuildInputManager()
    {
        var manager = new GameObject("Inputs").AddComponent<TextInputManager>();
        manager.saveManager = new GameObject("Save").AddComponent<SaveManager>();
        manager.inputFields = new[] { new GameObject("Name0").AddComponent<InputField>(), new GameObject("Name1").AddComponent<InputField>() };
        manager.timeFields = new[] { new GameObject("Time0").AddComponent<Text>(), new GameObject("Time1").AddComponent<Text>() };
        EngineLoop.Step();
        return manager;
    }

    [Fact]
    public void TextInputManagerStampsSavesLoadsClearsAndDeletesEntries()
    {
        EngineLoop.Reset();
        // A temporary folder becomes persistentDataPath so the save file lands there and can be
        // checked and removed at the end.
        var folder = Directory.CreateTempSubdirectory("text-tests-").FullName;
        Application.persistentDataPath = folder;
        var logs = CaptureLogs();
        var manager = BuildInputManager();
        // With no saved file yet, the first load only logs this warning.
        Assert.Contains((LogType.Warning, "No data to load or loaded data is empty."), logs);

        manager.inputFields[0].text = "Alice";
        manager.RefreshTimestamp(0);
        string stamp = manager.timeFields[0].text;
        // The stamp written for field 0 must match this fixed two-digit, four-digit and colon
        // layout. It is kept so the reload can be compared against it exactly.
        Assert.Matches(@"^\d\d\.\d\d\.\d{4} \d\d:\d\d$", stamp);
        // There are two fields, so index 2 is out of range: it only logs a warning and changes no
        // field.
        manager.RefreshTimestamp(2);
        Assert.Contains((LogType.Warning, "Invalid index 2. Cannot refresh timestamp."), logs);
        manager.SaveTexts();
        manager.ClearUIFields();
        Assert.Equal("", manager.inputFields[0].text);
        Assert.Equal("", manager.timeFields[0].text);

        // The restarted manager restores both name and stamp for entry 0 from the saved file, and
        // leaves the unused entry 1 empty.
        var restarted = BuildInputManager();
        Assert.Equal("Alice", restarted.inputFields[0].text);
        Assert.Equal(stamp, restarted.timeFields[0].text);
        Assert.Equal("", restarted.inputFields[1].text);

        restarted.DeleteDataAndClearUI();
        // Deleting removes SavefileNames.json from the data folder as well as clearing the UI.
        Assert.False(File.Exists(Path.Combine(folder, "SavefileNames.json")));
        Assert.Equal("", restarted.inputFields[0].text);
        Assert.Equal("", restarted.timeFields[0].text);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void UppercaseTMPInputFieldTurnsTypedTextUpperCase()
    {
        EngineLoop.Reset();
        // The TMP_InputField is fetched from the same object the uppercase component was added to.
        // Digits pass through unchanged.
        var field = new GameObject("Code").AddComponent<UppercaseTMPInputField>().GetComponent<TMP_InputField>();
        field.text = "ab1c";
        Assert.Equal("AB1C", field.text);
    }

    [Fact]
    public void UpdateKeyboardNumbersNumbersKeyboardTextsUnderActiveChildrenInHierarchyOrder()
    {
        EngineLoop.Reset();
        var keys = new GameObject("Keys").AddComponent<UpdateKeyboardNumbers>();
        // Tree: Keys has A, with a1 and label under A and a2 under label. b and c sit directly
        // under Keys; b is inactive, c is active.
        var a = new GameObject("A").transform;
        a.SetParent(keys.transform);
        var a1 = Text<TextMeshProUGUI>("keyboardnumber", "x", a);
        var label = Text<TextMeshProUGUI>("label", "x", a);
        var a2 = Text<TextMeshProUGUI>("keyboardnumber", "x", label.transform);
        // a2 is itself inactive but sits under the active child A; the expected "2" shows it still
        // gets numbered.
        a2.gameObject.SetActive(false);
        var b = Text<TextMeshProUGUI>("keyboardnumber", "x", keys.transform);
        // b is a direct child of Keys and is inactive, so it keeps "x". c is therefore numbered 3,
        // not 4.
        b.gameObject.SetActive(false);
        var c = Text<TextMeshProUGUI>("keyboardnumber", "x", keys.transform);

        keys.UpdateNumbers();
        // Numbers follow depth-first hierarchy order and count only objects named keyboardnumber,
        // which is why label keeps "x".
        Assert.Equal(new[] { "1", "x", "2", "x", "3" }, new[] { a1.text, label.text, a2.text, b.text, c.text });
    }

    [Fact]
    public void TMPResolutionDropdownOffersThreeSelectsCurrentAndAppliesAChoice()
    {
        EngineLoop.Reset();
        var loaded = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        // The preexisting "old" option must be replaced, not kept in front of the generated
        // entries.
        var dropdown = new GameObject("Resolution").AddComponent<TMP_Dropdown>();
        dropdown.options.Add(new TMP_Dropdown.OptionData("old"));
        var chooser = dropdown.gameObject.AddComponent<TMPResolutionDropdown>();
        chooser.resolutionDropdown = dropdown;
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
        EngineLoop.Step();

        Assert.Equal(new[] { "1280 x 720", "1920 x 1080", "2560 x 1440" }, dropdown.options.ConvertAll(o => o.text));
        // The current 1920x1080 is selected as index 1 without firing a scene load, so filling the
        // list does not count as a choice.
        Assert.Equal(1, dropdown.value);
        Assert.Empty(loaded);

        dropdown.value = 2;
        // A choice applies its size in FullScreenWindow mode and loads the scene named Main.
        Assert.Equal((2560, 1440, FullScreenMode.FullScreenWindow), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(new[] { "Main" }, loaded);
        // Unity's overloaded == reports the dropdown as null once its object has been destroyed by
        // the scene change.
        Assert.True(dropdown == null);

        // A size not in the list shows as an extra entry, so the first listed one can be chosen.
        Screen.SetResolution(1366, 768, FullScreenMode.Windowed);
        dropdown = new GameObject("Resolution").AddComponent<TMP_Dropdown>();
        dropdown.gameObject.AddComponent<TMPResolutionDropdown>().resolutionDropdown = dropdown;
        EngineLoop.Step();
        Assert.Equal((3, "1366 x 768"), (dropdown.value, dropdown.options[dropdown.value].text));
        dropdown.value = 0;
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
    }
}

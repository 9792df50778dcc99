/*
 * Shows a list of word completions beneath the word being typed in an ExposedInputField. Start
 * fills a prefix library from a fixed keyword list and from the names returned by
 * BehaviourMemory.GetFunctionList. Every frame, Update lays out the drawn text to find the caret,
 * takes the partial word back to the last space or newline, fetches candidates and places the box
 * there. It then renders the list and records the untyped remainder of the selected entry.
 * RegisterUpPressed and RegisterDownPressed move that selection, and RegisterConfirmPressed hands
 * the remainder back. Because the class runs in edit mode, editorCursorIndex supplies the caret
 * there and the fixed list is searched directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0414

[ExecuteInEditMode]
public class AutoCorrectUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform completeBox = null;

    [SerializeField]
    private Text completeText = null;

    [SerializeField]
    private CanvasGroup completeTextFader = null;

    [SerializeField]
    private int editorCursorIndex = 0;

    [SerializeField]
    private ExposedInputField inputField = null;

    [SerializeField]
    private bool placeAtStartOfWord = true;

    /// <summary>
    /// Level i maps every i-character prefix to the words that start with it; level 0 holds the key
    /// "" and so lists every word.
    /// </summary>
    private List<Dictionary<string, List<string>>> fullAutoCompleteLibrary = new List<Dictionary<string, List<string>>>();

    private List<string> autoCompleteWords = new List<string>();

    private string wordRemainder = string.Empty;

    /// <summary>
    /// Selected row in autoCompleteWords; -1 means no row is selected.
    /// </summary>
    private int autoCompleteIndex = -1;

    /// <summary>
    /// Builds a new list on each enumeration and sorts it by length, so shorter words come first;
    /// List.Sort is not stable, so words of equal length may come out in any order.
    /// </summary>
    private IEnumerable<string> AutoCompleteWords
    {
        get
        {
            var words = new List<string>
            {
                "IF", "IS", "DO", "WHILE", "STOPWHEN", "LOOK",
                "UP", "DOWN", "LEFT", "RIGHT", "STR", "STRAIGHT",
                "BACK", "FORE", "FORWARD", "FOREWARD", "OPEN", "CLOSE",
                "BODY", "TAIL", "FLIPPER", "FLIPPERS", "RESET",
                "HALT", "WAIT", "DEPTH", "SPEED"
            };

            words.Sort((x, y) => x.Length.CompareTo(y.Length));

            foreach (var word in words)
            {
                yield return word;
            }
        }
    }

    private void Start()
    {
        foreach (var word in AutoCompleteWords)
        {
            AddWordToLibrary(word);
        }

        foreach (var function in BehaviourMemory.GetFunctionList())
        {
            AddWordToLibrary(function.Name);
        }
    }

    /// <summary>
    /// Adding "DO" puts it under "" at level 0, "D" at level 1 and "DO" at level 2, creating
    /// missing levels first; a word added twice is listed twice.
    /// </summary>
    private void AddWordToLibrary(string word)
    {
        for (int i = 0; i < word.Length + 1; i++)
        {
            while (fullAutoCompleteLibrary.Count <= i)
            {
                fullAutoCompleteLibrary.Add(new Dictionary<string, List<string>>());
            }
            
            string key = word.Substring(0, i);

            if (!fullAutoCompleteLibrary[i].ContainsKey(key))
            {
                fullAutoCompleteLibrary[i][key] = new List<string>();
            }

            fullAutoCompleteLibrary[i][key].Add(word);
        }
    }

    /// <summary>
    /// Needs at least word.Length + 1 levels, as adding the same word guarantees; it removes one
    /// occurrence per prefix and drops keys whose lists become empty.
    /// </summary>
    private void RemoveWordFromLibrary(string word)
    {
        for (int i = 0; i < word.Length + 1; i++)
        {
            string key = word.Substring(0, i);

            if (fullAutoCompleteLibrary[i].ContainsKey(key))
            {
                if (fullAutoCompleteLibrary[i][key].Contains(word))
                {
                    fullAutoCompleteLibrary[i][key].Remove(word);
                }

                if (fullAutoCompleteLibrary[i][key].Count == 0)
                {
                    fullAutoCompleteLibrary[i].Remove(key);
                }
            }
        }
    }

    public bool AutoCompleteListActive => !SuppressAutoComplete && isActiveAndEnabled;

    public bool SuppressAutoComplete { get; set; } = false;

    public void RegisterUpPressed()
    {
        // The selection is kept within -1 and autoCompleteWords.Count.
        autoCompleteIndex = Mathf.Clamp(autoCompleteIndex - 1, -1, autoCompleteWords.Count);
    }

    public void RegisterDownPressed()
    {
        autoCompleteIndex = Mathf.Clamp(autoCompleteIndex + 1, -1, autoCompleteWords.Count);
    }

    /// <summary>
    /// With no selection, confirming hides the list until a keystroke gives no matches.
    /// </summary>
    public string RegisterConfirmPressed()
    {
        if (autoCompleteIndex == -1)
        {
            SuppressAutoComplete = true;
        }

        // The remainder is the selected word minus the typed part, so "WH" with "WHILE" selected
        // gives "ILE"; it is empty when nothing is selected.
        return wordRemainder;
    }

    private void Update()
    {
        // Copies the text component's layout settings so the generator places characters where the
        // field draws them.
        var settings = new TextGenerationSettings
        {
            textAnchor = inputField.textComponent.alignment,
            color = inputField.textComponent.color,
            scaleFactor = 1,
            generationExtents = inputField.textComponent.rectTransform.TransformVector(inputField.textComponent.rectTransform.rect.size),
            pivot = inputField.textComponent.rectTransform.pivot,
            richText = inputField.textComponent.supportRichText,
            font = inputField.textComponent.font,
            fontSize = inputField.textComponent.fontSize,
            resizeTextForBestFit = inputField.textComponent.resizeTextForBestFit,
            resizeTextMinSize = inputField.textComponent.resizeTextMinSize,
            resizeTextMaxSize = inputField.textComponent.resizeTextMaxSize,
            fontStyle = inputField.textComponent.fontStyle,
            verticalOverflow = inputField.textComponent.verticalOverflow,
            horizontalOverflow = inputField.textComponent.horizontalOverflow,
            lineSpacing = inputField.textComponent.lineSpacing
        };

        var generator = new TextGenerator();
        generator.Populate(inputField.DrawnText(), settings);

        int caretPosition = Application.isPlaying ? inputField.DrawCaretPosition() : editorCursorIndex;
        // Keeps characters[caretPosition] below within the generated range.
        caretPosition = Mathf.Clamp(caretPosition, 0, generator.characterCount - 1);

        string incompleteWord = string.Empty;
        // Searches backward from the character before the caret; for "IF DO" with the caret at 5
        // the space is at 2, so the word starts at 3 and is "DO".
        int lastSpaceIndex = caretPosition >= 1 ? inputField.DrawnText().LastIndexOf(' ', caretPosition - 1) : -1;
        int lastReturnIndex = caretPosition >= 1 ? inputField.DrawnText().LastIndexOf('\n', caretPosition - 1) : -1;
        int lastWordEndIndex = Mathf.Max(lastReturnIndex, lastSpaceIndex);

        // With no separator the word starts at 0; otherwise it starts after the separator.
        if (lastWordEndIndex < 0)
        {
            lastWordEndIndex = 0;
        }
        else
        {
            lastWordEndIndex++;
        }

        incompleteWord = inputField.DrawnText().Substring(lastWordEndIndex, caretPosition - lastWordEndIndex);
        
        // Anchors the box at the start of the word rather than at the caret.
        if (placeAtStartOfWord)
        {
            caretPosition = lastWordEndIndex;
        }

        // Drops the anchor by one line height, measured from the first line, so the box sits under
        // the text.
        Vector2 screenPosition = generator.characters[caretPosition].cursorPos + generator.lines[0].height * Vector2.down;
        completeBox.position = inputField.textComponent.rectTransform.TransformPoint(screenPosition);

        bool foundResults = false;

        autoCompleteWords.Clear();
        autoCompleteWords.AddRange(FindAutoCompleteCandidates(incompleteWord));

        // Cleared each frame so a stale remainder is not returned once the selection moves off
        // the list or no word matches.
        wordRemainder = string.Empty;

        if (autoCompleteWords.Count != 0)
        {
            foundResults = true;
            string newString = string.Empty;

            // Rows are joined by newlines with none after the last; each row shows the typed
            // prefix in a faint colour followed by the rest of the word.
            for (int i = 0; i < autoCompleteWords.Count; i++)
            {
                if (i == autoCompleteIndex)
                {
                    wordRemainder = autoCompleteWords[i].Substring(incompleteWord.Length);
                    newString += $"<color=#ff00004f>{incompleteWord}</color><color=#ff0000ff>{wordRemainder}</color>";
                }
                else
                {
                    newString += $"<color=#0000004f>{incompleteWord}</color>{autoCompleteWords[i].Substring(incompleteWord.Length)}";
                }

                if (i < autoCompleteWords.Count - 1)
                {
                    newString += "\n";
                }
            }

            completeText.text = newString;
        }
        else
        {
            SuppressAutoComplete = false;
        }

        // With no matches in edit mode, the extracted word is shown instead so the placement can
        // still be checked.
        if (!Application.isPlaying && !foundResults)
        {
            completeText.text = $"<-\"{incompleteWord}\"";
            foundResults = true;
        }

        // Losing all matches also drops the selection.
        if (!foundResults)
        {
            autoCompleteIndex = -1;
        }

        completeTextFader.alpha = SuppressAutoComplete || !foundResults ? 0 : 1;
    }

    private IEnumerable<string> FindAutoCompleteCandidates(string incompleteWord)
    {
        List<string> words = null;
        
        // In edit mode the fixed word list is scanned instead of the library, which Start may
        // have filled as well, so each matching word is yielded once.
        if (!Application.isPlaying)
        {
            words = new List<string>();

            foreach (var word in AutoCompleteWords)
            {
                for (int i = 0; i < word.Length + 1; i++)
                {
                    if (word.Substring(0, i) == incompleteWord)
                    {
                        yield return word;
                    }
                }
            }
            yield break;
        }

        // The length check skips lookups for words longer than any word in the library; lookups
        // are case-sensitive, so "if" does not match "IF".
        if (fullAutoCompleteLibrary.Count > incompleteWord.Length && fullAutoCompleteLibrary[incompleteWord.Length].TryGetValue(incompleteWord, out words))
        {
            foreach (var word in words)
            {
                yield return word;
            }
        }
    }
}

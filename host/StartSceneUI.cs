// The start scene's part (issue 5), continued: the water, the main camera, analytics, the console, the code
// areas (behaviour editor, behaviour list, log) and the help page.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class StartScene
{
	/// <summary>The main camera (the views part may parent it under its camera rig).</summary>
	public static Camera MainCamera { get; private set; }

	/// <summary>The faders that the code areas show beside the console: the minimap's and the rolling queue's.
	/// The views part puts those views under them.</summary>
	public static GameObject MinimapDisplay { get; private set; }
	public static GameObject QueueDisplay { get; private set; }

	/// <summary>The water surface: a flat sea at y = 0 (the wave asset is a stand-in without waves).</summary>
	static void BuildWater()
	{
		var go = new GameObject("Water Surface");
		go.SetActive(false);
		var water = go.AddComponent<WaterSurfaceController>();
		water.Set("sampleMesh", new Mesh { name = "Water Plane" });
		water.Set("aboveWaterMaterial", new Material((Shader)null) { name = "Water Above" });
		water.Set("belowWaterMaterial", new Material((Shader)null) { name = "Water Below" });
		go.SetActive(true);
	}

	static void BuildCamera()
	{
		var go = new GameObject("Main Camera");
		go.transform.position = new Vector3(0, 3, -15);
		MainCamera = go.AddComponent<Camera>();
	}

	static void BuildAnalytics()
	{
		new GameObject("Analytics").AddComponent<TBAW_GA_Interface>();
	}

	/// <summary>A UI object (RectTransform) under parent.</summary>
	static GameObject UI(Transform parent, string name)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go;
	}

	static Text Label(Transform parent, string name, string text, int fontSize = 14)
	{
		Text label = UI(parent, name).AddComponent<Text>();
		label.text = text;
		label.fontSize = fontSize;
		label.rectTransform.sizeDelta = new Vector2(600, 400);
		return label;
	}

	/// <summary>An input field with its text and placeholder children.</summary>
	static T Field<T>(Transform parent, string name, InputField.LineType lineType) where T : InputField
	{
		GameObject go = UI(parent, name);
		T field = go.AddComponent<T>();
		field.lineType = lineType;
		field.textComponent = Label(go.transform, name + " Text", string.Empty);
		field.placeholder = Label(go.transform, name + " Placeholder", string.Empty);
		return field;
	}

	static void BuildConsoleAndCodeAreas()
	{
		Transform canvas = Canvas.transform;

		// Behaviour memory first: the editor's autocorrect reads its list when it starts.
		var memory = new GameObject("Behaviour Memory").AddComponent<BehaviourMemory>();
		memory.Set("defaultFunctions", DefaultBehaviours());

		// Console: the line the player types, faded by its canvas group.
		GameObject consoleObject = UI(canvas, "Console");
		consoleObject.SetActive(false);
		consoleObject.AddComponent<CanvasGroup>();
		InputField consoleField = Field<InputField>(consoleObject.transform, "Console Input", InputField.LineType.SingleLine);
		var console = consoleObject.AddComponent<ConsoleController>();
		console.Set("inputField", consoleField);
		console.Set("debugHistory", string.Empty);
		consoleField.onEndEdit.AddListener(text => console.OnTextEntered());
		consoleField.onValueChanged.AddListener(text => console.OnValueChanged());
		consoleObject.SetActive(true);

		GameObject areasObject = UI(canvas, "Code Areas");
		areasObject.SetActive(false);
		var areas = areasObject.AddComponent<CodeAreasController>();
		areas.Set("console", console);
		areas.Set("behaviourEditor", BuildBehaviourEditor(areasObject.transform));
		areas.Set("behaviourList", BuildBehaviourList(areasObject.transform));

		GameObject logObject = UI(areasObject.transform, "Log Panel");
		logObject.AddComponent<CanvasGroup>().alpha = 0;
		logObject.AddComponent<LogDisplay>().Set("text", Label(logObject.transform, "Log Text", string.Empty));
		areas.Set("logDisplay", logObject.GetComponent<LogDisplay>());

		GameObject singleLog = UI(areasObject.transform, "Single Log");
		singleLog.AddComponent<CanvasGroup>();
		areas.Set("singleLogDisplay", singleLog.AddComponent<CanvasGroupDisplay>());
		singleLog.AddComponent<SingleLogView>().Set("text", Label(singleLog.transform, "Single Log Text", string.Empty));

		MinimapDisplay = UI(canvas, "Minimap Display");
		MinimapDisplay.AddComponent<CanvasGroup>();
		areas.Set("minimapDisplay", MinimapDisplay.AddComponent<CanvasGroupDisplay>());
		QueueDisplay = UI(canvas, "Queue Display");
		QueueDisplay.AddComponent<CanvasGroup>();
		areas.Set("queueSpotDisplay", QueueDisplay.AddComponent<CanvasGroupDisplay>());
		areasObject.SetActive(true);

		GameObject help = UI(canvas, "Help Page");
		help.AddComponent<CanvasGroup>().alpha = 0;
		help.AddComponent<HelpPage>();
		Label(help.transform, "Help Text", HelpText);
	}

	const string HelpText =
		"TAIL, BODY, LEFT FLIPPER, RIGHT FLIPPER, FLIPPERS, JAW + UP, DOWN, LEFT, RIGHT, STRAIGHT, FORWARD, BACK, OPEN, CLOSE\n" +
		"BUBBLES, INHALE, SING TO <NAME>, HALT, RESET, STOP\n" +
		"NEW BEHAVIOUR (NB), EDIT <NAME>, LIST, LOG, HELP (?)\n" +
		"IF / ELSE IF / ELSE, WHILE, DO, LOOP <N>, STOPWHEN, SET <X> TO <Y>, WAIT, RETURN\n" +
		"DEPTH, SPEED, DIRECTION, TILT, ROLL, DISTANCE TO <NAME>";

	static BehaviourEditor BuildBehaviourEditor(Transform parent)
	{
		GameObject editorObject = UI(parent, "Behaviour Editor");
		editorObject.AddComponent<CanvasGroup>().alpha = 0;
		InputField nameField = Field<InputField>(editorObject.transform, "Behaviour Name", InputField.LineType.SingleLine);
		InputField parameterField = Field<InputField>(editorObject.transform, "Behaviour Parameter", InputField.LineType.SingleLine);

		ExposedInputField codeField = Field<ExposedInputField>(editorObject.transform, "Behaviour Code", InputField.LineType.MultiLineNewline);
		Transform code = codeField.transform;

		GameObject syntax = UI(code, "Syntax Highlighting");
		syntax.AddComponent<SyntaxHighlighting>().Set("coloredTokenList", new List<SyntaxHighlighting.ColoredToken> {
			new SyntaxHighlighting.ColoredToken { colour = new Color(0.2f, 0.4f, 1f), tokenTypes = new List<TokenType> { TokenType.FlowControl, TokenType.BlockStart, TokenType.BlockEnd, TokenType.Set, TokenType.Wait, TokenType.Return } },
			new SyntaxHighlighting.ColoredToken { colour = new Color(0.1f, 0.6f, 0.2f), tokenTypes = new List<TokenType> { TokenType.BodyPart, TokenType.NonBodyAction } },
			new SyntaxHighlighting.ColoredToken { colour = new Color(0.8f, 0.4f, 0f), tokenTypes = new List<TokenType> { TokenType.Variable, TokenType.Comparitor, TokenType.NonBodyActionParameter } },
			new SyntaxHighlighting.ColoredToken { colour = new Color(0.5f, 0.5f, 0.5f), tokenTypes = new List<TokenType> { TokenType.CommentStart, TokenType.CommentText } },
			new SyntaxHighlighting.ColoredToken { colour = Color.red, tokenTypes = new List<TokenType> { TokenType.MalformedWhaleCommand, TokenType.MalformedBooleanCondition } },
		});

		GameObject highlit = UI(code, "Highlit Code");
		highlit.AddComponent<Text>().rectTransform.sizeDelta = new Vector2(600, 400);
		highlit.AddComponent<HighlitText>().Set("inputField", codeField);

		GameObject box = UI(code, "Autocomplete Box");
		box.AddComponent<CanvasGroup>();
		var autoCorrect = code.gameObject.AddComponent<AutoCorrectUI>();
		autoCorrect.Set("completeBox", box.GetComponent<RectTransform>());
		autoCorrect.Set("completeText", Label(box.transform, "Autocomplete Text", string.Empty));
		autoCorrect.Set("completeTextFader", box.GetComponent<CanvasGroup>());
		autoCorrect.Set("inputField", codeField);

		var whaleCode = code.gameObject.AddComponent<WhaleCodeInputField>();
		whaleCode.Set("inputField", codeField);
		whaleCode.Set("autoCorrect", autoCorrect);

		Slider slider = UI(code, "Code Scrollbar").AddComponent<Slider>();
		var sliderForField = code.gameObject.AddComponent<SliderForInputField>();
		sliderForField.Set("inputField", codeField);
		sliderForField.Set("slider", slider);

		var editor = editorObject.AddComponent<BehaviourEditor>();
		editor.Set("whaleCodeInputText", whaleCode);
		editor.Set("parameterField", parameterField);
		editor.Set("functionNameField", nameField);
		// Enter in the name field goes on to the parameter field, and from there to the code, as the
		// keyboard's selection moved on from a finished field.
		nameField.onEndEdit.AddListener(text => editor.StartCoroutine(MoveOnAfterEnter(editor, nameField, parameterField)));
		parameterField.onEndEdit.AddListener(text => editor.StartCoroutine(MoveOnAfterEnter(editor, parameterField, codeField)));
		return editor;
	}

	/// <summary>A frame after a field's edit ended by Enter (not cancelled, and no other field took the
	/// focus), the next field takes it: the parameter field, or the code (caret at its start).</summary>
	static IEnumerator MoveOnAfterEnter(BehaviourEditor editor, InputField from, InputField next)
	{
		if (from.wasCanceled) yield break;
		yield return null;
		if (InputField.Focused != null || !editor.Expanded) yield break;
		next.Select();
		if (next == editor.WhaleCodeInputText.InputField) {
			// As the editor's own focusing does, with the caret at the start of the code.
			next.caretPosition = 0;
			editor.PrevFocusedField = editor.FocusedField;
			editor.FocusedField = BehaviourEditor.Field.Editor;
		}
	}

	static BehaviorList BuildBehaviourList(Transform parent)
	{
		GameObject listObject = UI(parent, "Behaviour List");
		listObject.AddComponent<CanvasGroup>().alpha = 0;
		Transform rows = UI(listObject.transform, "Behaviour Rows").transform;

		// The row template stays active under an inactive holder, so its clones come out active.
		GameObject templates = UI(listObject.transform, "Row Templates");
		templates.SetActive(false);
		GameObject row = UI(templates.transform, "Behaviour Row");
		var functionUI = row.AddComponent<FunctionUI>();
		functionUI.Set("functionName", Label(row.transform, "Behaviour Row Name", string.Empty));
		Image highlight = UI(row.transform, "Behaviour Row Highlight").AddComponent<Image>();
		highlight.enabled = false;
		Image line = UI(row.transform, "Behaviour Row Line").AddComponent<Image>();
		line.enabled = false;
		functionUI.Set("selectionHighlightUI", highlight);
		functionUI.Set("selectionHighlightLine", line);
		functionUI.Set("normalTextColor", Color.white);
		functionUI.Set("highlitTextColor", Color.yellow);

		var list = listObject.AddComponent<BehaviorList>();
		list.Set("rowPrefab", functionUI);
		list.Set("rowHolder", rows);
		return list;
	}

	/// <summary>
	/// The behaviours the game ships with, in the whale language: EMERGENCY BREACH (which the player whale
	/// queues when its air runs low underwater) and APPROACH (which automated whales queue with a target).
	/// </summary>
	static List<FunctionData> DefaultBehaviours()
	{
		return new List<FunctionData> {
			new FunctionData {
				Name = "EMERGENCY BREACH", Editable = false, ParametersSigniture = new string[0],
				BracedFunctionCode = "STOPWHEN DEPTH IS ABOVE SURFACE {\nWHILE TRUE {\nIF TILT IS HALF UP {\nBODY STRAIGHT\n} ELSE IF TILT IS ALMOST UP {\nBODY DOWN\n} ELSE IF TILT IS UP {\nBODY DOWN\n} ELSE {\nBODY VERY UP\n}\nTAIL UP\nTAIL DOWN\n}\n}\nRESET\nWAIT\nWAIT\nINHALE"
			},
			new FunctionData {
				Name = "APPROACH", Editable = false, ParametersSigniture = new[] { "TARGET" },
				BracedFunctionCode = "STOPWHEN DISTANCE TO TARGET < 10 {\nWHILE TRUE {\nTAIL UP\nTAIL DOWN\n}\n}\nHALT"
			},
			new FunctionData {
				Name = "SWIM", ParametersSigniture = new[] { "TIMES" },
				BracedFunctionCode = "LOOP TIMES {\nTAIL UP\nTAIL DOWN\n}"
			},
		};
	}
}

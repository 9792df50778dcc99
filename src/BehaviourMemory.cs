/*
 * Stores named behaviour functions and exposes them through static methods backed by static
 * delegates. An active, non-silent instance hooks up those delegates in Awake and removes them in
 * OnDestroy. Start copies the configured defaults into the live list, skipping entries not used in
 * game and, outside the editor, editor-only ones, then mirrors the live list back into
 * defaultFunctions. Saving updates or adds an entry, re-sorts, writes a text file and mirrors
 * again. Loading returns the first entry whose name prefixes the requested one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BehaviourMemory : MonoBehaviour {
	/// <summary>
	/// With no registered instance these are null and the static calls throw
	/// NullReferenceException. With several instances, saves reach all of them, while the Func
	/// delegates return the last subscriber's result.
	/// </summary>
	private static Action<string, string, string[]> OnSaveFunction;
	private static Func<string, FunctionData> OnLoadFunction;
	private static Func<IEnumerable<FunctionData>> OnGetFunctionList;

	public List<FunctionData> functions = new List<FunctionData>();

	[SerializeField]
	private List<FunctionData> defaultFunctions = new List<FunctionData>();
	// The defaults as set, kept before Start mirrors the live list into defaultFunctions.
	private List<FunctionData> originalDefaultFunctions;

	[SerializeField]
	private bool isSilent;

	[SerializeField]
	private bool fakeBeingNotInEditor;

	public static void SaveFunction(string name, string function, string[] parametersSigniture) {
		OnSaveFunction.Invoke(name, function, parametersSigniture);
	}

	public static FunctionData LoadFunction(string name) {
		string inputParamters;
		return LoadFunction(name, out inputParamters);
	}

	public static FunctionData LoadFunction(string name, out string inputParamters) {
		FunctionData output = OnLoadFunction.Invoke(name);
		if (output == null) {
			inputParamters = string.Empty;
		} else {
			// The remainder of name past the matched stored name's length, e.g. "MOVEFAST" matched
			// by "MOVE" gives "FAST".
			inputParamters = name.Substring(output.Name.Length);
		}
		return output;
	}

	public static IEnumerable<FunctionData> GetFunctionList() {
		return OnGetFunctionList.Invoke();
	}

	private void SaveFunctionInternal(string name, string function, string[] parametersSigniture) {
		string cleanFunctionName = FunctionData.CleanFunctionName(name);
		// Saving under a stored name overwrites that behaviour.
		int index = functions.FindIndex(fd => fd.Name == cleanFunctionName);
		if (index != -1) {
			functions[index].BracedFunctionCode = function;
			functions[index].ParametersSigniture = parametersSigniture;
		} else {
			functions.Add(new FunctionData {Name = cleanFunctionName, BracedFunctionCode = function, ParametersSigniture = parametersSigniture});
		}
		// Sorted longest CleanName first, so longer names are tried before shorter ones in the
		// prefix search.
		functions.Sort(
			(x,y) => y.CleanName.Length.CompareTo(x.CleanName.Length)
		);

		SaveFuntionToFile(cleanFunctionName, function, parametersSigniture);

		RefreshFunctionListFromDictionary();
	}

	private void SaveFuntionToFile(string name, string function, string[] parametersSigniture) {
		// Name "MY FUNC" with parameters ["A","B"] gives "FUNC_MY_FUNCA_B.txt", relative to the
		// working directory. Newlines are written as CRLF.
		string path = "FUNC_" + name.Replace(' ', '_') + string.Join("_", parametersSigniture) + ".txt";
		string textToSave = function.Replace("\n", "\r\n");
		Debug.Log("Saving to file ./" + path);
		File.WriteAllText("./" + path, textToSave);
	}

	public FunctionData LoadDefaultFunctionManually(string name) {
		// Prefers the defaults as configured before Start, since Start replaces defaultFunctions
		// with the live list.
		return (originalDefaultFunctions ?? defaultFunctions).Find(f => f.CleanName == FunctionData.CleanFunctionName(name));
	}

	private FunctionData LoadFunctionInternal(string name) {
		FunctionData output = null;

		string cleanFunctionName = FunctionData.CleanFunctionName(name);
		// Prefix match on the stored name, so the first stored name that the request begins with
		// wins.
		int index = functions.FindIndex(fd => cleanFunctionName.StartsWith(fd.Name));
		if (index != -1) {
			output = functions[index];
		}

		return output;
	}

	private IEnumerable<FunctionData> GetFunctionListInternal() {
		return functions;
	}

	[ContextMenu("Compile All Functions")]
	private void TestAllFunctions() {
		// In play mode the live list is compiled; otherwise the configured defaults are.
		List<FunctionData> list = Application.isPlaying ? functions : defaultFunctions;
		foreach (FunctionData data in list) {
			Debug.Log("Test Compiling " + data.Name);
			try {
				CompiledFunction compiledFunction = new CompiledFunction(data, string.Empty, false);
			}
			catch (WhaleCodeCompilerException e) {
				Debug.LogWarning($"Did not Compile {e.LineNumber} {e.Message}");
			}
		}
	}

	private void Awake() {
		// Silent or inactive instances register nothing, so static calls never reach them.
		if (!isActiveAndEnabled || isSilent)
			return;

		OnSaveFunction += SaveFunctionInternal;
		OnLoadFunction += LoadFunctionInternal;
		OnGetFunctionList += GetFunctionListInternal;
	}

	void OnDestroy() {
		OnSaveFunction -= SaveFunctionInternal;
		OnLoadFunction -= LoadFunctionInternal;
		OnGetFunctionList -= GetFunctionListInternal;
	}

	private void Start() {
		if (!isActiveAndEnabled || isSilent)
			return;

		originalDefaultFunctions = new List<FunctionData>(defaultFunctions);

		foreach (FunctionData defaultFunction in defaultFunctions) {
			Debug.Log("Saving function " + defaultFunction.CleanName + "\n" + defaultFunction.BracedFunctionCode);

			bool shouldAdd = true;
			// An entry is skipped if UseInGame is off. Outside the editor, or when faking that,
			// OnlyInEditor entries are skipped too.
			if (shouldAdd && (!defaultFunction.UseInGame)) shouldAdd = false;
			if (shouldAdd && (!Application.isEditor || fakeBeingNotInEditor)) {
				if (defaultFunction.OnlyInEditor)
					shouldAdd = false;
			}

			if (shouldAdd) {
				functions.Add(
					new FunctionData {
						Name = defaultFunction.CleanName, 
						BracedFunctionCode = defaultFunction.BracedFunctionCode,
						ParametersSigniture = defaultFunction.ParametersSigniture,
						Editable = defaultFunction.Editable,
						HiddenInList = defaultFunction.HiddenInList
					}
				);
			}
		}

		RefreshFunctionListFromDictionary();
	}

	private void RefreshFunctionListFromDictionary() {
		// Afterwards defaultFunctions holds the same FunctionData objects as functions, not
		// copies.
		defaultFunctions.Clear();
		foreach (FunctionData data in functions) {
			defaultFunctions.Add(data);
		}
	}
}

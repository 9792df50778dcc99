/*
 * Shows the player's function queue and call stack as a scrolling column of code lines. Mind
 * events trigger Refresh, which lines the functions list up with the queue and trims old entries.
 * It then rebuilds each FunctionMultiLine's HistoryLine objects, nesting the frames of calls in
 * progress under the line that made them. Refresh also picks one line to highlight and numbers the
 * visible lines; Update then eases the holder so that this line sits at listCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExpandableHistoryArea : MonoBehaviour {
	[Header("Assets")]
	[SerializeField] HistoryLine historyLinePrefab;
	[Header("References")]
	[SerializeField] Transform lineHolder;
	[Header("Properties")]
	[SerializeField] float listCenter;

	float _targetOffsetDistance;

	/// <summary>
	/// Set by an exit refresh and cleared by any other event, so back-to-back exit events cause
	/// only one Refresh.
	/// </summary>
	bool exitRefreshMostRecentlyPerformed = false;
	int globalLineCounter = 0;
	HistoryLine highlitLine;
	/// <summary>
	/// Oldest first: at most seven entries beyond the queue length, then one entry per queued
	/// function.
	/// </summary>
	public List<FunctionMultiLine> functions = new List<FunctionMultiLine>();

	void Start() {
		WhalePlayer.PlayerInstance.Mind.OnFunctionQueued     += Whale_OnFunctionAnything;
		WhalePlayer.PlayerInstance.Mind.OnFunctionEntered    += Whale_OnFunctionAnything;
		WhalePlayer.PlayerInstance.Mind.OnFunctionExited     += Whale_OnFunctionExited;
		WhalePlayer.PlayerInstance.Mind.OnFunctionInstructionPointerChange += Whale_OnFunctionAnything;
		WhalePlayer.PlayerInstance.Mind.OnClearAllCommands   += Whale_OnClearAllCommands;
		foreach (Transform t in lineHolder.transform) {
			Destroy(t.gameObject);
		}
	}

	void Update() {
		if (highlitLine != null) {
			_targetOffsetDistance = -highlitLine.GetComponent<RectTransform>().localPosition.y;
		}
		Vector3 pos = lineHolder.GetComponent<RectTransform>().localPosition;
		// Each frame moves a fraction of the remaining distance; at 60 fps that is about 0.1 of
		// the gap, which gives an eased scroll.
		pos.y = Mathf.Lerp(pos.y, _targetOffsetDistance + listCenter, Time.deltaTime * 6F);
		lineHolder.GetComponent<RectTransform>().localPosition = pos;
	}

	void Whale_OnFunctionExited(List<CompiledFunction> queue, List<Frame> stack) {
		if (!exitRefreshMostRecentlyPerformed) {
			exitRefreshMostRecentlyPerformed = true;
			Refresh(queue, stack);
		}
	}

	void Whale_OnFunctionAnything(List<CompiledFunction> queue, List<Frame> stack) {
		exitRefreshMostRecentlyPerformed = false;
		Refresh(queue, stack);
	}

	void Whale_OnClearAllCommands() {
		// The cleared calls that were waiting leave the view; the ones that ran stay, shown as done.
		foreach (var f in functions.FindAll((f) => f.lines[0].QueuePosition > 0)) {
			functions.Remove(f);
			f.DestroyAllLines();
		}
		Refresh(new List<CompiledFunction>(), new List<Frame>());
	}

	void Refresh(List<CompiledFunction> queue, List<Frame> stack) {
		//clean up old functions
		int queuePosBuildUp = 0;
		int currentPos = 0;
		// Counts how many queue entries, in order, already have a function entry. Example:
		// functions [A, B, C] and queue [B, C, D] match B and C, so only D is appended.
		for (; currentPos < functions.Count && queuePosBuildUp < queue.Count; currentPos++) {
			if ( functions[currentPos].frame.Function == queue[queuePosBuildUp]) {
				queuePosBuildUp++;
			}
		}

		//set stuff up
		for (int i = queuePosBuildUp; i < queue.Count; i++) {
			var f = new FunctionMultiLine();
			f.frame = new Frame(queue[i]);
			functions.Add(f);
		}

		// Discards from the front: with a queue of 3 and 12 entries, the two oldest are destroyed.
		while (functions.Count > queue.Count + 7) {
			var f = functions[0];
			functions.RemoveAt(0);
			f.DestroyAllLines();
		}

		//which function to use as starting point
		// With nothing running, the next queued function is the starting point, so those already run
		// show as done.
		int offset = stack.Count != 0 ? functions.FindIndex((f) => f.frame.Function.UniqueID == stack[stack.Count - 1].Function.UniqueID) : functions.Count - queue.Count;
		// If the outermost running frame has no entry, it is inserted at the front and treated as
		// the current one.
		if (offset == -1 && stack.Count != 0) {
			var fhist = new FunctionMultiLine();
			fhist.frame = stack[stack.Count - 1];
			functions.Insert(0, fhist);
			offset = 0;
		}

		highlitLine = null;
		globalLineCounter = 0;
		// MaxValue means no center has been found yet; ScanLineIndecies overwrites it when it
		// reaches highlitLine.
		HistoryLine.globalLineCenter = int.MaxValue;
		for (int i = 0; i < functions.Count; i++) {
			// q is negative for earlier entries, 0 for the running one and positive for queued
			// ones; only q == 0 receives the stack, so only that entry gets nested frames and a
			// highlighted line.
			int q = i - offset;
			SetupFrame(functions[i], q == 0 ? stack : null, stack.Count - 1, q, string.Empty);
		}

		bool determinedHighlitLineAsBottom = false;
		// With no highlighted instruction, the last line of the last entry is used and the center
		// is pushed two lines further down.
		if (highlitLine == null && functions.Count > 0) {
			var l = functions[functions.Count - 1].lines;
			highlitLine = l[l.Count - 1];
			determinedHighlitLineAsBottom = true;
		}
		


		for (int i = 0; i < functions.Count; i++) {
			ScanLineIndecies(functions[i]);
		}
		if (determinedHighlitLineAsBottom) {
			HistoryLine.globalLineCenter += 2;
		}
		HistoryLine.UpdateAllTexts();
	}

	/// <summary>
	/// Numbers lines depth-first, so inner lines follow the line that called them; collapsed lines
	/// reuse the index of the preceding expanded line.
	/// </summary>
	void ScanLineIndecies(FunctionMultiLine f) {
		for (int i = 0; i < f.lines.Count; i++) {
			if (f.lines[i].expanded) {
				globalLineCounter++;
			}
			f.lines[i].LineIndex = globalLineCounter;
			if (f.lines[i] == highlitLine) {
				HistoryLine.globalLineCenter = globalLineCounter;
			}

			if (f.innerFunctions.ContainsKey(i)) {
				ScanLineIndecies(f.innerFunctions[i]);
			}
		}

	}

	/// <summary>
	/// Both branches leave this frame's own lines expanded and its inner frames collapsed; inner
	/// frames on the current call path are expanded again when the recursion reaches them.
	/// </summary>
	void SetupFrame(FunctionMultiLine currentFrame, List<Frame> stack, int s, int queuePosition, string preString) { //s is what index it's at in the stack whose array we're adding the history to
		bool isTopLevel = queuePosition == 0;
		CompiledFunction currentFunction = currentFrame.frame.Function;
		CreateLines(currentFrame);

		if (isTopLevel) {
			currentFrame.ExpandLinesNonRecursively();
			currentFrame.DeexpandChildLinesRecursively();
		}
		else {
			//default all the lines to not expanded, to be opened later
			currentFrame.DeexpandLinesRecursively();
			currentFrame.ExpandLinesNonRecursively();
		}

		//Setup properties
		currentFrame.ResetHistoryLineInfo(queuePosition);

		for (int i = 0; i < currentFrame.lines.Count; i++) {
			string text = currentFunction.FormattedFunctionLines[i];
			var line = currentFrame.lines[i];
			// Inner frames are set up after their parent line, so the deepest frame's current line
			// is assigned last and ends up highlighted.
			bool highlit = isTopLevel && i == currentFunction.LastFetchedMachineInstructionLineNumber;
			line.Highlit = highlit;
			if (highlit) {
				highlitLine = line;
			}
			line.QueuePosition = queuePosition;
			line.PreString = preString;
			if (highlitLine != null) {
				// Nested frames inherit their parent's preString and add one more "> ", so nesting
				// depth shows as a run of markers.
				if (isTopLevel && s != stack.Count - 1) line.PreString += "> ";
			}

			if (string.IsNullOrEmpty(text)) {
				line.expanded = false;
				line.Text = "HIDDEN";
			}
			else {
				line.Text = text + string.Empty;
			}

			// Walks the stack from the outermost frame (highest index) inward: with stack [inner,
			// outer], s is 1, so inner is nested under outer's current line, and the recursion
			// with s = 0 stops there.
			if (stack != null && s >= 1 && i == stack[s].Function.LastFetchedMachineInstruction.LineNumber)
			{
				FunctionMultiLine inner = currentFrame.GetInner(i);
				inner.frame = stack[s - 1];
				CreateLines(inner);
				SetupFrame(inner, stack, s - 1, queuePosition, line.PreString);
			}
		}

		currentFrame.OrderLines();
	}

	//Create the lines for this one if we need to, make them the inactive prefab
	public void CreateLines(FunctionMultiLine functionLines) {
		CompiledFunction function = functionLines.frame.Function;
		// Surplus lines from a longer earlier function are removed.
		for (int i = functionLines.lines.Count - 1; i >= function.FormattedFunctionLines.Count; i--) {
			Destroy(functionLines.lines[i].gameObject);
			functionLines.lines.RemoveAt(i);
		}
		// Existing HistoryLine objects are reused by position; only the shortfall is instantiated.
		for (int i = 0; i < function.FormattedFunctionLines.Count; i++) {
			if (i >= functionLines.lines.Count) {
				HistoryLine line = Instantiate(historyLinePrefab.gameObject).GetComponent<HistoryLine>();
				line.transform.SetParent(lineHolder);
				line.transform.localScale = Vector3.one; //offsetting sure is a pain
				functionLines.lines.Add(line);
			}
		}
	}

	
	/// <summary>
	/// Holds one function's lines and, keyed by line index, the frame of the call that line is
	/// currently making.
	/// </summary>
	public class FunctionMultiLine {
		public Frame frame;
		public List<HistoryLine> lines = new List<HistoryLine>();
		public Dictionary<int, FunctionMultiLine> innerFunctions = new Dictionary<int, FunctionMultiLine>();

		public FunctionMultiLine GetInner(int l) { //get inner function for a line number and automatically initialize
			if (!innerFunctions.ContainsKey(l)) {
				innerFunctions[l] = new FunctionMultiLine();
			}
			return innerFunctions[l];
		}

		public void ExpandLinesNonRecursively() {
			foreach (var line in lines) {
				line.expanded = true;
			}
		}

		public void DeexpandLinesRecursively() {
			foreach (var line in lines) {
				line.expanded = false;
			}
			foreach (var fun in innerFunctions) {
				fun.Value.DeexpandLinesRecursively();
			}
		}

		public void DeexpandChildLinesRecursively() { //we expand lines, but not the inner-most one, so cascade everything down:
			foreach (var fun in innerFunctions) {
				fun.Value.DeexpandLinesRecursively();
			}
		}

		public void ResetHistoryLineInfo(int queuePosition) {
			for (int i = 0; i < lines.Count; i++) {
				lines[i].QueuePosition = queuePosition;
				lines[i].Highlit = false;
				lines[i].LineIndex = 0;
				if (innerFunctions.ContainsKey(i)) {
					innerFunctions[i].ResetHistoryLineInfo(queuePosition);
				}
			}
		}

		/// <summary>
		/// Re-sorts the holder's children so each inner frame's lines follow directly after their
		/// calling line.
		/// </summary>
		public void OrderLines() {
			for (int i = 0; i < lines.Count; i++) {
				lines[i].transform.SetAsLastSibling();
				if (innerFunctions.ContainsKey(i)) {
					innerFunctions[i].OrderLines();
				}
			}
		}

		/// <summary>
		/// Destroys this entry's lines and all nested ones, leaving both collections empty.
		/// </summary>
		public void DestroyAllLines() {
			for (int i = 0; i < lines.Count; i++) {
				Destroy(lines[i].gameObject);
			}
			lines.Clear();
			foreach (var inside in innerFunctions) {
				inside.Value.DestroyAllLines();
			}
			innerFunctions.Clear();
		}
	}
}

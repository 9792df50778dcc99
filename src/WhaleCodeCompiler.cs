using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Turns whale code into machine code for CompiledFunction and the interpreter. The steps are:
/// isolate braces onto their own lines, expand (upper-case, one space between words, missing
/// closing braces added), parse into CodeBlocks, emit instructions, optimise. Every line number,
/// in instructions and in WhaleCodeCompilerException, is an index into the expanded lines, which
/// are also the lines of the formatted function.
/// </summary>
public static class WhaleCodeCompiler {

	const int DefaultIndent = 4;
	const string LoopCounterPrefix = "LOOPCOUNTER";

	public static List<MachineInstruction> GetCompilation(string braced, out string formattedFunction, out CodeBlock blockFormat) {
		List<string> bracesIsolatedLines, expandedLines;
		List<MachineInstruction> rawMachineCode, optimisedMachineCode;
		GetAllStepsOfCompilation(braced, out bracesIsolatedLines, out expandedLines, out blockFormat, out rawMachineCode, out optimisedMachineCode);
		formattedFunction = GetFormattedFunction(expandedLines, DefaultIndent);
		return optimisedMachineCode;
	}

	public static void GetAllStepsOfCompilation(string braced,
		out List<string> bracesIsolatedLines,
		out List<string> expandedLines,
		out CodeBlock blockedCode,
		out List<MachineInstruction> rawMachineCode,
		out List<MachineInstruction> optimisedMachineCode) {

		bracesIsolatedLines = GetBracesIsolatedLines(braced);
		expandedLines = GetExpandedLines(bracesIsolatedLines, true);
		blockedCode = CodeBlock.Parse(expandedLines);
		rawMachineCode = GetMachineCode(blockedCode);
		// Compiled a second time so the two lists never share instruction objects.
		optimisedMachineCode = Optimise(GetMachineCode(blockedCode));
	}

	/// <summary>
	/// The lines joined with "\n" (none at the end), each indented by its brace depth; "{" and "}"
	/// sit at the depth of the line that opens the block, and blank lines stay empty.
	/// </summary>
	public static string GetFormattedFunction(List<string> lines, int indent) {
		var formatted = new List<string>();
		int depth = 0;
		foreach (var l in lines) {
			var line = l.Trim();
			if (line == "}") {
				depth = Math.Max(0, depth - 1);
			}
			formatted.Add(line == string.Empty ? string.Empty : new string(' ', indent * depth) + line);
			if (line == "{") {
				depth++;
			}
		}
		return string.Join("\n", formatted.ToArray());
	}

	/// <summary>
	/// Braced code as the editor shows it. Unlike compiling it never throws: a stray "}" is kept.
	/// </summary>
	public static string GetExpandedAndFormattedCode(string braced, int indent) {
		return GetFormattedFunction(GetExpandedLines(GetBracesIsolatedLines(braced), false), indent);
	}

	/// <summary>
	/// Index of the "}" closing the block whose header is at headerIndex (its "{" is the next
	/// line). An unclosed block ends at lines.Count, or throws when throwIfUnclosed is set.
	/// </summary>
	public static int FindEndOfBlock(List<string> lines, int headerIndex, bool throwIfUnclosed) {
		int depth = 0;
		for (int i = headerIndex + 1; i < lines.Count; i++) {
			var line = lines[i].Trim();
			if (line == "{") {
				depth++;
			} else if (line == "}") {
				depth--;
				if (depth == 0) {
					return i;
				}
			}
		}
		if (throwIfUnclosed) {
			throw new WhaleCodeCompilerException("This block has no closing }", headerIndex);
		}
		return lines.Count;
	}

	#region Text steps

	/// <summary>
	/// Splits the text into trimmed lines and puts each "{" and "}" of the code on a line of its
	/// own; a comment on such a line follows the pieces on its own line.
	/// </summary>
	static List<string> GetBracesIsolatedLines(string braced) {
		var result = new List<string>();
		var rawLines = (braced ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		foreach (var rawLine in rawLines) {
			string code, commentSymbols, commentText;
			bool hasComment = Keywords.ParseLineForComments(rawLine, out code, out commentSymbols, out commentText);
			if (code.IndexOf('{') == -1 && code.IndexOf('}') == -1) {
				result.Add(rawLine.Trim());
				continue;
			}
			var piece = new StringBuilder();
			foreach (char c in code) {
				if (c == '{' || c == '}') {
					if (piece.ToString().Trim() != string.Empty) {
						result.Add(piece.ToString().Trim());
					}
					piece.Length = 0;
					result.Add(c.ToString());
				} else {
					piece.Append(c);
				}
			}
			if (piece.ToString().Trim() != string.Empty) {
				result.Add(piece.ToString().Trim());
			}
			if (hasComment) {
				result.Add((commentSymbols + commentText).Trim());
			}
		}
		return result;
	}

	/// <summary>
	/// Upper-cases, collapses spaces in the code part, moves a "{" up past blank and comment lines
	/// to the line that opens its block, drops trailing blank lines and closes unclosed blocks at
	/// the end. When strict, a "}" without its "{" or a "{" without a line to open throws.
	/// </summary>
	static List<string> GetExpandedLines(List<string> isolated, bool strict) {
		var result = new List<string>();
		int depth = 0;
		foreach (var isolatedLine in isolated) {
			var line = Normalise(isolatedLine);
			if (line == "{") {
				int insertAt = result.Count;
				while (insertAt > 0 && IsBlankOrComment(result[insertAt - 1])) {
					insertAt--;
				}
				bool hasHeader = insertAt > 0 && result[insertAt - 1] != "{" && result[insertAt - 1] != "}";
				if (!hasHeader) {
					if (strict) {
						throw new WhaleCodeCompilerException("{ must come after the line that opens the block", result.Count);
					}
					insertAt = result.Count;
				}
				result.Insert(insertAt, line);
				depth++;
			} else if (line == "}") {
				if (depth == 0) {
					if (strict) {
						throw new WhaleCodeCompilerException("} has no matching {", result.Count);
					}
				} else {
					depth--;
				}
				result.Add(line);
			} else {
				result.Add(line);
			}
		}
		while (result.Count > 0 && result[result.Count - 1] == string.Empty) {
			result.RemoveAt(result.Count - 1);
		}
		for (; depth > 0; depth--) {
			result.Add("}");
		}
		return result;
	}

	static string Normalise(string line) {
		string code, commentSymbols, commentText;
		bool hasComment = Keywords.ParseLineForComments(line.ToUpperInvariant(), out code, out commentSymbols, out commentText);
		code = string.Join(" ", code.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		if (!hasComment) {
			return code;
		}
		var comment = (commentSymbols + commentText).TrimEnd();
		return code == string.Empty ? comment : code + " " + comment;
	}

	static bool IsBlankOrComment(string line) {
		return CodeOf(line) == string.Empty && line != "{" && line != "}";
	}

	/// <summary>
	/// The line without its comment, trimmed.
	/// </summary>
	static string CodeOf(string line) {
		string code, commentSymbols, commentText;
		Keywords.ParseLineForComments(line ?? string.Empty, out code, out commentSymbols, out commentText);
		return code.Trim();
	}

	#endregion

	#region Machine code

	static List<MachineInstruction> GetMachineCode(CodeBlock root) {
		var code = new List<MachineInstruction>();
		int nextId = 0;
		// The whole function runs in a scope of its own; these two wrap every compiled line.
		code.Add(MachineInstruction.PushScope);
		CompileBody(root, code, ref nextId);
		code.Add(MachineInstruction.PopScope);
		for (int i = 0; i < code.Count; i++) {
			code[i].SetIndex(i);
		}
		return code;
	}

	static void CompileBlocks(List<CodeBlock> blocks, List<MachineInstruction> code, ref int nextId) {
		for (int i = 0; i < blocks.Count; i++) {
			var block = blocks[i];
			var line = CodeOf(block.originalLine);
			int lineNumber = block.LineNumber;
			bool isBlock = block.BlockEnd != block.BlockStart;

			if (line == string.Empty) {
				if (isBlock) {
					throw new WhaleCodeCompilerException("A block needs a line such as IF, WHILE or LOOP to open it", lineNumber);
				}
				continue;
			}

			string keyword, remainder;
			var flow = GetFlowControl(line, out keyword, out remainder);
			if (flow == ControlFlowType.Undefined) {
				if (isBlock) {
					throw new WhaleCodeCompilerException("Only IF, ELSE, WHILE, LOOP, REPEAT, DO and STOPWHEN can have a block under them", lineNumber);
				}
				CompileLine(line, lineNumber, code, ref nextId);
				continue;
			}
			if (!isBlock) {
				throw new WhaleCodeCompilerException(keyword + " needs the lines it runs indented under it", lineNumber);
			}

			switch (flow) {
				case ControlFlowType.If:
					var chain = new List<CodeBlock> { block };
					for (int j = i + 1; j < blocks.Count; j++) {
						var next = CodeOf(blocks[j].originalLine);
						if (next == string.Empty && blocks[j].BlockEnd == blocks[j].BlockStart) {
							continue;
						}
						string k, r;
						var nextFlow = GetFlowControl(next, out k, out r);
						if (!nextFlow.IsElseType()) {
							break;
						}
						chain.Add(blocks[j]);
						i = j;
						if (nextFlow == ControlFlowType.Else) {
							break;
						}
					}
					CompileIfChain(chain, code, ref nextId);
					break;
				case ControlFlowType.ElseIf:
				case ControlFlowType.Else:
					throw new WhaleCodeCompilerException(keyword + " must follow an IF block", lineNumber);
				case ControlFlowType.While: {
					var f = new MachineInstruction.Factory(ControlFlowType.While, nextId++, lineNumber);
					var conditions = GetConditions(keyword, remainder, lineNumber, true);
					code.Add(f.Label(LabelLocationEnum.LoopStart));
					foreach (var c in conditions) {
						code.Add(f.JumpIfFalse(c, LabelLocationEnum.End));
					}
					CompileBody(block, code, ref nextId);
					code.Add(f.Jump(LabelLocationEnum.LoopStart));
					code.Add(f.Label(LabelLocationEnum.End));
					break;
				}
				case ControlFlowType.Loop: {
					int id = nextId++;
					var f = new MachineInstruction.Factory(ControlFlowType.Loop, id, lineNumber);
					var count = remainder.Trim();
					if (count.Contains(" ")) {
						throw new WhaleCodeCompilerException(keyword + " takes one number or variable, like " + keyword + " 3", lineNumber);
					}
					// Without a count the loop runs until something stops it.
					var counter = LoopCounterPrefix + id;
					if (count != string.Empty) {
						code.Add(f.SetVariable(counter + " to 0"));
					}
					code.Add(f.Label(LabelLocationEnum.LoopStart));
					if (count != string.Empty) {
						code.Add(f.JumpIfFalse(new BooleanCondition(counter, Comparitor.LessThan, count, counter + " < " + count), LabelLocationEnum.End));
					}
					CompileBody(block, code, ref nextId);
					if (count != string.Empty) {
						code.Add(f.SetVariable(counter + " to " + counter + " + 1"));
					}
					code.Add(f.Jump(LabelLocationEnum.LoopStart));
					code.Add(f.Label(LabelLocationEnum.End));
					break;
				}
				case ControlFlowType.Do:
					RequireNothingAfter(keyword, remainder, lineNumber);
					// A DO block runs once, in a scope of its own.
					code.Add(MachineInstruction.PushScope.SetLineNumber(lineNumber));
					CompileBody(block, code, ref nextId);
					code.Add(MachineInstruction.PopScope.SetLineNumber(lineNumber));
					break;
				case ControlFlowType.StopWhen: {
					var f = new MachineInstruction.Factory(ControlFlowType.StopWhen, nextId++, lineNumber);
					var condition = GetConditions(keyword, remainder, lineNumber, false)[0];
					code.Add(f.PushStopWhen(condition));
					CompileBody(block, code, ref nextId);
					code.Add(f.PopStopWhen());
					code.Add(f.Label(LabelLocationEnum.OnStop));
					break;
				}
			}
		}
	}

	static void CompileBody(CodeBlock block, List<MachineInstruction> code, ref int nextId) {
		if (block.subBlocks != null) {
			CompileBlocks(block.subBlocks, code, ref nextId);
		}
	}

	/// <summary>
	/// Each branch jumps to its own OnFalse label when a condition fails; every branch but the last
	/// then jumps to the End label of the first branch, after the whole chain.
	/// </summary>
	static void CompileIfChain(List<CodeBlock> chain, List<MachineInstruction> code, ref int nextId) {
		MachineInstruction.Factory first = null;
		int firstId = nextId;
		for (int b = 0; b < chain.Count; b++) {
			var branch = chain[b];
			string keyword, remainder;
			var flow = GetFlowControl(CodeOf(branch.originalLine), out keyword, out remainder);
			if (branch.BlockEnd == branch.BlockStart) {
				throw new WhaleCodeCompilerException(keyword + " needs the lines it runs indented under it", branch.LineNumber);
			}
			var f = new MachineInstruction.Factory(ControlFlowType.If, nextId++, branch.LineNumber);
			if (first == null) {
				first = f;
			}
			if (flow.IsIfType()) {
				foreach (var c in GetConditions(keyword, remainder, branch.LineNumber, true)) {
					code.Add(f.JumpIfFalse(c, LabelLocationEnum.OnFalse));
				}
			} else {
				RequireNothingAfter(keyword, remainder, branch.LineNumber);
			}
			CompileBody(branch, code, ref nextId);
			if (b < chain.Count - 1) {
				code.Add(f.Jump(LabelLocationEnum.End, firstId));
			}
			code.Add(f.Label(LabelLocationEnum.OnFalse));
		}
		code.Add(first.Label(LabelLocationEnum.End));
	}

	/// <summary>
	/// A line that opens no block: SET, WAIT, RETURN, body commands, non-body commands, and
	/// anything else as a call of a saved behaviour.
	/// </summary>
	static void CompileLine(string line, int lineNumber, List<MachineInstruction> code, ref int nextId) {
		string remainder, originalText;

		if (IsWord(line, Keywords.Set) && Keywords.IsSetCommand(line, out remainder)) {
			code.Add(new MachineInstruction.Factory(ControlFlowType.Line, nextId++, lineNumber).SetVariable(GetSetText(remainder, lineNumber)));
			return;
		}
		if (Keywords.IsWaitCommand(line)) {
			code.Add(MachineInstruction.WaitStep.SetLineNumber(lineNumber));
			return;
		}
		if (IsWord(line, Keywords.Wait)) {
			throw new WhaleCodeCompilerException("WAIT takes nothing after it", lineNumber);
		}
		if (Keywords.IsReturnCommand(line)) {
			code.Add(MachineInstruction.ExitFunction.SetLineNumber(lineNumber));
			return;
		}
		if (IsWord(line, Keywords.Return)) {
			throw new WhaleCodeCompilerException("RETURN takes nothing after it", lineNumber);
		}

		var bodyPart = Keywords.GetBodyPartInLine(line, out originalText, out remainder);
		if (bodyPart != BodyPart.Undefined && StartsWord(remainder)) {
			// "TAIL UP AND JAW OPEN" moves both, then waits one step.
			var commands = line.Split(new string[] { " " + Keywords.And + " " }, StringSplitOptions.None);
			foreach (var command in commands) {
				code.Add(GetWhaleCommand(command.Trim(), lineNumber));
			}
			code.Add(MachineInstruction.WaitStep.SetLineNumber(lineNumber));
			return;
		}

		var action = Keywords.GetWhaleNonBodyActionInLine(line, out originalText, out remainder);
		if (action != WhaleNonBodyAction.Undefined && StartsWord(remainder)) {
			var argument = remainder.Trim();
			if (action != WhaleNonBodyAction.Sing && argument != string.Empty) {
				throw new WhaleCodeCompilerException(originalText + " takes nothing after it", lineNumber);
			}
			var mi = new MachineInstruction();
			mi.Code = MachineInstruction.InstructionCode.WhaleNonBodyCMD;
			mi.WhaleNonBodyAction = action;
			mi.Text = argument;
			code.Add(mi.SetLineNumber(lineNumber));
			return;
		}

		// The name and its argument together, e.g. "SWIM 3"; the interpreter finds the behaviour.
		var call = new MachineInstruction();
		call.Code = MachineInstruction.InstructionCode.FunctionCall;
		call.Text = line;
		code.Add(call.SetLineNumber(lineNumber));
	}

	static MachineInstruction GetWhaleCommand(string command, int lineNumber) {
		string originalText, remainder;
		var bodyPart = Keywords.GetBodyPartInLine(command, out originalText, out remainder);
		if (bodyPart == BodyPart.Undefined || !StartsWord(remainder)) {
			throw new WhaleCodeCompilerException("\"" + command + "\" is not a body part command; only body part commands can be joined with AND", lineNumber);
		}
		var position = remainder.Trim();
		if (position == string.Empty) {
			throw new WhaleCodeCompilerException(originalText + " needs a position, like " + originalText + " UP", lineNumber);
		}
		// A position keyword, or one word naming a variable that holds a position.
		if (Keywords.ParsePosition(position) == Position.Undefined && position.Contains(" ")) {
			throw new WhaleCodeCompilerException("\"" + position + "\" is not a position", lineNumber);
		}
		return MachineInstruction.WhaleCMD(bodyPart, position).SetLineNumber(lineNumber);
	}

	/// <summary>
	/// "X TO Y" becomes the interpreter's "X to Y"; Y may start with a minus, and add or take away
	/// one value.
	/// </summary>
	static string GetSetText(string remainder, int lineNumber) {
		int to = remainder.IndexOf(" TO ");
		if (to == -1) {
			throw new WhaleCodeCompilerException("SET needs a name and a value, like SET X TO 3", lineNumber);
		}
		var name = remainder.Substring(0, to).Trim();
		var value = remainder.Substring(to + 4).Trim();
		if (name == string.Empty || name.Contains(" ") || value == string.Empty) {
			throw new WhaleCodeCompilerException("SET needs a one-word name and a value, like SET X TO 3", lineNumber);
		}
		var operands = (value.StartsWith("-") ? value.Substring(1) : value).Split('+', '-');
		if (operands.Length > 2 || Array.Exists(operands, o => o.Trim() == string.Empty)) {
			throw new WhaleCodeCompilerException("SET can only add or take away one value, like SET X TO X + 1", lineNumber);
		}
		return name + " to " + value;
	}

	/// <summary>
	/// The condition after IF, ELSE IF, WHILE or STOPWHEN: "A comparator B", or TRUE or FALSE;
	/// clauses joined with AND must all hold.
	/// </summary>
	static List<BooleanCondition> GetConditions(string keyword, string remainder, int lineNumber, bool allowAnd) {
		var text = remainder.Trim();
		if (text == string.Empty) {
			throw new WhaleCodeCompilerException(keyword + " needs a condition, like " + keyword + " DEPTH > 10", lineNumber);
		}
		var clauses = text.Split(new string[] { " " + Keywords.And + " " }, StringSplitOptions.None);
		if (clauses.Length > 1 && !allowAnd) {
			throw new WhaleCodeCompilerException(keyword + " takes one condition, without AND", lineNumber);
		}
		var conditions = new List<BooleanCondition>();
		foreach (var clause in clauses) {
			var tokens = new List<Token>(Tokeniser.TokeniseBooleanCondition(clause.Trim(), Tokeniser.TokeniserOptions.None));
			tokens.RemoveAll(t => t.tokenType == TokenType.WhiteSpace || t.tokenType == TokenType.LineEnd);
			if (tokens.Count == 3
				&& tokens[0].tokenType == TokenType.Variable
				&& tokens[1].tokenType == TokenType.Comparitor
				&& tokens[2].tokenType == TokenType.Variable) {
				conditions.Add(new BooleanCondition(tokens[0].tokenStringData, (Comparitor)tokens[1].tokenEnumData, tokens[2].tokenStringData,
					tokens[0].tokenOrigText + " " + tokens[1].tokenOrigText + " " + tokens[2].tokenOrigText));
			} else if (tokens.Count == 1
				&& tokens[0].tokenType == TokenType.Comparitor
				&& ((Comparitor)tokens[0].tokenEnumData == Comparitor.True || (Comparitor)tokens[0].tokenEnumData == Comparitor.False)) {
				conditions.Add(new BooleanCondition(string.Empty, (Comparitor)tokens[0].tokenEnumData, string.Empty, tokens[0].tokenOrigText));
			} else {
				throw new WhaleCodeCompilerException("\"" + clause.Trim() + "\" is not a condition; write it like DEPTH > 10", lineNumber);
			}
		}
		return conditions;
	}

	/// <summary>
	/// The flow keyword at the start of the line, only as a whole word ("DOWN" is not DO).
	/// </summary>
	static ControlFlowType GetFlowControl(string line, out string keyword, out string remainder) {
		var flow = Keywords.GetFlowControlTypeInLine(line, out keyword, out remainder);
		if (flow != ControlFlowType.Undefined && !StartsWord(remainder)) {
			keyword = string.Empty;
			remainder = line;
			return ControlFlowType.Undefined;
		}
		return flow;
	}

	static void RequireNothingAfter(string keyword, string remainder, int lineNumber) {
		if (remainder.Trim() != string.Empty) {
			throw new WhaleCodeCompilerException(keyword + " takes nothing after it", lineNumber);
		}
	}

	static bool StartsWord(string remainder) {
		return remainder == string.Empty || remainder[0] == ' ';
	}

	static bool IsWord(string line, string word) {
		return line == word || line.StartsWith(word + " ");
	}

	#endregion

	#region Optimisation

	/// <summary>
	/// Drops no-ops, labels that nothing jumps or stops to, and scope pushes popped straight away
	/// (so code with nothing to run compiles to no instructions), then renumbers.
	/// </summary>
	static List<MachineInstruction> Optimise(List<MachineInstruction> code) {
		var targets = new HashSet<string>();
		foreach (var mi in code) {
			if (mi.Code.IsJumpCode() || mi.Code == MachineInstruction.InstructionCode.PushStopWhenCheck) {
				targets.Add(mi.GetLabelSigniture());
			}
		}
		var optimised = code.FindAll(mi =>
			mi.Code != MachineInstruction.InstructionCode.NoOp
			&& mi.Code != MachineInstruction.InstructionCode.DebugSpace
			&& (mi.Code != MachineInstruction.InstructionCode.Label || targets.Contains(mi.GetLabelSigniture())));

		for (int i = 0; i < optimised.Count - 1; i++) {
			if (optimised[i].Code == MachineInstruction.InstructionCode.PushScope
				&& optimised[i + 1].Code == MachineInstruction.InstructionCode.PopScope) {
				optimised.RemoveRange(i, 2);
				i = Math.Max(-1, i - 2);
			}
		}
		for (int i = 0; i < optimised.Count; i++) {
			optimised[i].SetIndex(i);
		}
		return optimised;
	}

	#endregion
}

/*
 * Inspector tool that also runs in edit mode. Ticking loadFunction fetches the named default from
 * the first enabled BehaviourMemory and compiles it. Compile errors are swallowed, and the
 * continuous mode is switched off in play mode.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(BehaviourMemory))]
public class BehaviourMemoryTest : MonoBehaviour {
	public string functionName;
	public bool loadFunction;
	public bool compileFunction;
	public bool loadAndCompileFunctionEachUpdate;

	public FunctionData function;

	public CompiledFunction compiledFunction;

	[Button(ButtonSizes.Small)]
	private void Update() {
		if (Application.isPlaying)
			loadAndCompileFunctionEachUpdate = false;

		if (loadFunction || loadAndCompileFunctionEachUpdate) {
			compileFunction = true;
			// The conditional access leaves function null when no BehaviourMemory is enabled;
			// compiling is then skipped.
			function =
				Array.Find(GetComponents<BehaviourMemory>(), c => c.enabled)
					?.LoadDefaultFunctionManually(functionName);
			loadFunction = false;
		}

		if (compileFunction || loadAndCompileFunctionEachUpdate) {
			if (function != null) {
				try {
					compiledFunction = new CompiledFunction(function, string.Empty, false);
				} catch (WhaleCodeCompilerException) { }
			}
			compileFunction = false;
		}
	}
}

/*
 * Checks name lookups for targets on a bare whale mind, without building the scene. The player
 * loop is reset, and a WhaleCodeInterpreter is given a WhaleBody by reflection. Two ViewTarget
 * objects are placed along +z. The player target is invisible, so only a mind allowed to see
 * invisible targets finds it.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Targets found by name (script variables, LOOK AT).
/// </summary>
public class TargetsAndLogTests
{
	static void SetField(object owner, string field, object value)
	{
		// This reads a private instance field. A wrong name makes GetField return null and the
		// SetValue call throw.
		owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
	}

	static void AddTarget(string name, Vector3 position, bool invisible)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		var target = go.AddComponent<ViewTarget>();
		target.TargetName = name;
		target.isInvisible = invisible;
	}

	/// <summary>
	/// A whale mind at the origin, with two targets: a seal 30 ahead and the invisible player 10 ahead.
	/// </summary>
	static WhaleCodeInterpreter MindAmongTargets(bool canSeeInvisible)
	{
		PlayerLoop.Reset();
		var whale = new GameObject("whale");
		var mind = whale.AddComponent<WhaleCodeInterpreter>();
		// The mind reads its body through this private field, so the test wires it in by hand.
		SetField(mind, "whaleBody", whale.AddComponent<WhaleBody>());
		mind.CanSeeInvisibleTargets = canSeeInvisible;
		AddTarget("Seal", new Vector3(0, 0, 30), false);
		AddTarget("___PLAYER___", new Vector3(0, 0, 10), true);
		return mind;
	}

	[Fact]
	public void DistanceToTargetIsMeasuredFromTheAskingWhale()
	{
		var mind = MindAmongTargets(false);
		Variable distance = mind.GetVariableSilentWithString("DISTANCE TO SEAL");
		Assert.Equal(Variable.Context.Distance, distance.ValueContext);
		Assert.Equal(30f, distance.Value, 3);
		Assert.Equal("Seal", mind.GetVariableSilentWithString("seal").ObjectNameValue);
	}

	[Fact]
	public void InvisibleTargetsAreFoundOnlyByThoseThatMaySeeThem()
	{
		Assert.Null(MindAmongTargets(false).GetVariableSilentWithString("DISTANCE TO PLAYER"));
		// The unknown name returns false and leaves the current target as it was.
		Assert.False(TargetController.FindTargetAndSet(" PLAYER"));
		Assert.Equal(10f, MindAmongTargets(true).GetVariableSilentWithString("DISTANCE TO PLAYER").Value, 3);
		Assert.True(TargetController.FindTargetAndSet(" SEAL"));
		Assert.Equal("Seal", TargetController.CurrentTarget.TargetName);
		Assert.False(TargetController.FindTargetAndSet(" WALRUS"));
		Assert.Equal("Seal", TargetController.CurrentTarget.TargetName);
	}
}

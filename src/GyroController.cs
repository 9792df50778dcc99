/*
 * Drives a compass-style overlay that shows heading, tilt and roll as text labels and fades its
 * rings and labels in and out. Start, in play mode only, sets every ring's fade property and every
 * label's alpha to zero, then subscribes to both console function-call events; OnDestroy
 * unsubscribes. A console command such as SHOWTILT or HIDECOMPASS calls MakeVisible, which
 * restarts staggered fades. Update rewrites the three labels every frame, reading the player's
 * transform while playing and this object's own transform in the editor.
 */
using UnityEngine;
using System;
using TMPro;
using DG.Tweening;

/// <summary>
/// Update also runs in the editor so the labels preview live; Start returns early there, so no
/// fading or subscribing happens outside play mode.
/// </summary>
[ExecuteInEditMode]
public class GyroController : MonoBehaviour {

	[SerializeField]
	MeshRenderer innerCircleInner;

	[SerializeField]
	MeshRenderer innerCircleOuter;

	[SerializeField]
	MeshRenderer middleCircle;

	[SerializeField]
	MeshRenderer outerCircle;

	[SerializeField]
	MeshRenderer simpleCircle;

	[SerializeField]
	TextMesh directionShortTextMesh;

	[SerializeField]
	TextMeshPro directionTextMesh;

	[SerializeField]
	TextMeshPro tiltTextMesh;

	[SerializeField]
	TextMeshPro rollTextMesh;

	/// <summary>
	/// Works as an inspector button: when set during play, Update flips visibility once and clears
	/// the flag.
	/// </summary>
	[SerializeField]
	bool toggle;

	/// <summary>
	/// Placeholders are {0} long name, {1} short name, {2} rounded degrees; the tilt and roll
	/// formats use {1} because only two arguments are passed for them.
	/// </summary>
	[SerializeField][Multiline(5)]
	string directionTextPreFormatted = "<u><b><size=60>DIRECTION</size><color=#00000000>_________________</color></b></u>\n{0}\n{2} DEG";

	[SerializeField][Multiline(5)]
	string tiltTextPreFormatted = "<u><b><size=60>TILT</size><color=#00000000>_________________</color></b></u>\n{0}\n{1} DEG";

	[SerializeField][Multiline(5)]
	string rollTextPreFormatted = "<u><b><size=60>ROLL</size><color=#00000000>_________________</color></b></u>\n{0}\n{1} DEG";

	public bool Visible {
		get;
		private set;
	}

	/// <summary>
	/// Shader float faded between 0 (hidden) and 1 (shown).
	/// </summary>
	[SerializeField]
	string fadePropertyName = "_Opacity";

	void Start() {
		if (!Application.isPlaying) {
			return;
		}

		Visible = false;
		innerCircleInner.material.SetFloat(fadePropertyName, 0);
		innerCircleOuter.material.SetFloat(fadePropertyName, 0);
		middleCircle.material.SetFloat(fadePropertyName, 0);
		outerCircle.material.SetFloat(fadePropertyName, 0);
		simpleCircle.material.SetFloat(fadePropertyName, 0);

		var c = directionShortTextMesh.color;
		c.a = 0;
		directionShortTextMesh.color = c;

		var c2 = directionTextMesh.color;
		c2.a = 0;
		directionTextMesh.color = c2;

		var c3 = tiltTextMesh.color;
		c3.a = 0;
		tiltTextMesh.color = c3;

		var c4 = rollTextMesh.color;
		c4.a = 0;
		rollTextMesh.color = c4;

		ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
		ConsoleController.OnFunctionCallFromFunction += ConsoleController_OnFunctionCall;
	}

	void OnDestroy() {
		ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
		ConsoleController.OnFunctionCallFromFunction -= ConsoleController_OnFunctionCall;
	}

	ConsoleCallbackResult ConsoleController_OnFunctionCall (string command, int uniqueID)
	{
		// Spaces are stripped and case folded, so "show tilt" matches SHOWTILT.
		command = command.Replace(" ", string.Empty).ToUpper();
		var keywords = new string[] {"COMPASS", "ORIENTATION", "DIRECTION", "TILT", "ROLL"}; 

		var reso = ConsoleCallbackCommand.NotHandled;

		// The negated TrueForAll is true when any keyword matches; every keyword shows or hides
		// the whole overlay, not a single part.
		if (!Array.TrueForAll(keywords, k => command != "SHOW" + k)) {
			MakeVisible(true);
			reso = ConsoleCallbackCommand.Handled;
		} else if (!Array.TrueForAll(keywords, k => command != "HIDE" + k)) {
			MakeVisible(false);
			reso = ConsoleCallbackCommand.Handled;
		}

		return new ConsoleCallbackResult() { consoleCallbackCommand = reso, handler = this };
	}

	// Update is called once per frame
	void Update () {
		if (Application.isPlaying) {
			if(toggle) {
				toggle=!toggle;
				MakeVisible(!Visible);
			}

			innerCircleOuter.material.SetFloat("_Angle", transform.eulerAngles.z);
			simpleCircle.material.SetFloat("_Angle", transform.eulerAngles.x);
		}

		// While playing this needs WhalePlayer.PlayerInstance to exist.
		var tReference = Application.isPlaying ? WhalePlayer.PlayerInstance.transform : transform;

		var eulers = tReference.eulerAngles;

		float direction = eulers.y;

		var shortName = Keywords.GetCompassDirectionShortName(direction);
		var longName = Keywords.GetCompassDirectionLongName(direction);
		// The modulo keeps a heading that rounds up to 360, such as 359.6, displayed as 0.
		directionTextMesh.text = string.Format(directionTextPreFormatted, longName, shortName, Mathf.RoundToInt(direction) % 360);
		directionShortTextMesh.text = shortName;

		// Maps the pitch into -180..180 with its sign inverted: eulers.x 350 gives Repeat(-170,
		// 360) = 190, minus 180 = 10.
		var tilt = Mathf.Repeat(-eulers.x + 180, 360)-180;
		var tiltDescription = Keywords.GetTiltDescription(tilt);
		tiltTextMesh.text = string.Format(tiltTextPreFormatted, tiltDescription, Mathf.RoundToInt(tilt));

		// Same wrap without inversion: eulers.z 350 gives Repeat(530, 360) = 170, minus 180 = -10.
		var roll = Mathf.Repeat(eulers.z + 180, 360)-180;
		var rollDescription = Keywords.GetRollDescription(roll);
		rollTextMesh.text = string.Format(rollTextPreFormatted, rollDescription, Mathf.RoundToInt(roll));
	}

	

	public void MakeVisible(bool makeVisible) {
		Visible = makeVisible;

		float to = !makeVisible ? 0 : 1;
		// f is each tween's duration and time the stagger step between parts.
		float f = !makeVisible ? 0.4f : 0.6f;
		float time = !makeVisible ? 0.2f : 0.35f;
		// Running ring fades are killed first so a quick show/hide does not leave two tweens
		// fighting over the same property.
		outerCircle.material.DOKill();
		middleCircle.material.DOKill();
		innerCircleInner.material.DOKill();
		innerCircleOuter.material.DOKill();
		simpleCircle.material.DOKill();
		// Delays mirror each other: showing starts at the outer ring (0 s) and ends at the inner
		// ring (1.75 s); hiding starts at the inner ring and reaches the outer ring at 1.0 s.
		outerCircle.material.DOFloat(to, fadePropertyName, f).SetDelay(!makeVisible ? time*5 : time*0);
		simpleCircle.material.DOFloat(to, fadePropertyName, f).SetDelay(!makeVisible ? time*4 : time*1);
		middleCircle.material.DOFloat(to, fadePropertyName, f).SetDelay(!makeVisible ? time*3 : time*2);
		DOTween.To(() => directionTextMesh.color.a, a => {var c = directionTextMesh.color; c.a = a; directionTextMesh.color = c;}, to, f).SetDelay(!makeVisible ? time*2 : time*3);
		DOTween.To(() => directionShortTextMesh.color.a, a => {var c = directionShortTextMesh.color; c.a = a; directionShortTextMesh.color = c;}, to, f).SetDelay(!makeVisible ? time*2 : time*3);
		DOTween.To(() => tiltTextMesh.color.a, a => {var c = tiltTextMesh.color; c.a = a; tiltTextMesh.color = c;}, to, f).SetDelay(!makeVisible ? time*2 : time*3);
		DOTween.To(() => rollTextMesh.color.a, a => {var c = rollTextMesh.color; c.a = a; rollTextMesh.color = c;}, to, f).SetDelay(!makeVisible ? time*2 : time*3);
		innerCircleInner.material.DOFloat(to, fadePropertyName, f).SetDelay(!makeVisible ? time*1 : time*4);
		innerCircleOuter.material.DOFloat(to, fadePropertyName, f).SetDelay(!makeVisible ? time*0 : time*5);
	}
}

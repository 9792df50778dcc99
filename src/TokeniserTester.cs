/*
 * Editor and play-mode probe for the tokeniser. Each Update uppercases the input line in place and
 * replaces the read-only token list with TokeniseLine's output. Editing the line or liveUpdate, or
 * pressing the button, runs it immediately.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode]
public class TokeniserTester : MonoBehaviour {

    [OnValueChanged("ForceUpdate", false), VerticalGroup("Inputs")]   
	public string line;

    [OnValueChanged("ForceUpdate", false), VerticalGroup("Inputs")]   
	public bool liveUpdate;

    [VerticalGroup("Inputs")]  
    public Tokeniser.TokeniserOptions options = Tokeniser.TokeniserOptions.IncludeSpaces;

    [ReadOnly, VerticalGroup("Tokens", order: 2)]   
	public List<Token> tokens = new List<Token> ();

	[Button(ButtonSizes.Small), VerticalGroup("Update Button", order: 1) ]
    private void ForceUpdate()
    {
        Update();
    }

	void Update() {

		line = line.ToUpper ();

		tokens.Clear ();
		tokens.AddRange (Tokeniser.TokeniseLine (line, options));
	}
}

using System;

/// <summary>
/// A cursor over the whitespace-separated words of a string. Words keep their case; several
/// words are handed out joined by single spaces, matching multi-word keywords like "VERY DEEP".
/// </summary>
public class TokenisedString {

	/// <summary>
	/// A saved cursor position, for rewinding after a lookup that consumed words and failed.
	/// </summary>
	public class TokeniserState {
		public readonly int position;

		public TokeniserState(int position) {
			this.position = position;
		}
	}

	private readonly string[] words;
	private int position;

	public TokenisedString(string s) {
		this.words = (s ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		this.position = 0;
	}

	public int TokensRemaining {
		get {
			return this.words.Length - this.position;
		}
	}

	public bool IsEmpty() {
		return this.TokensRemaining <= 0;
	}

	/// <summary>
	/// The next count words joined by spaces, fewer if fewer are left; empty when none are.
	/// </summary>
	public string PeekTokens(int count) {
		count = Math.Max(0, Math.Min(count, this.TokensRemaining));
		return string.Join(" ", this.words, this.position, count);
	}

	public string TakeTokens(int count) {
		var taken = this.PeekTokens(count);
		this.position += Math.Max(0, Math.Min(count, this.TokensRemaining));
		return taken;
	}

	public TokeniserState GetState() {
		return new TokeniserState(this.position);
	}

	public void SetState(TokeniserState state) {
		this.position = state.position;
	}
}

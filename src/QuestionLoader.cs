/*
 * Loads tab-separated dialogue tables from Resources/Dialogue and answers questions put to
 * creatures. The static constructor reads the "codes" table, which maps each cleaned question
 * wording to a question code. It builds one SpeciesQuestions per other file, keyed by lowercase
 * file name. GetAnswer maps a question to its code, or "??" when unknown, then asks the species
 * table. That table picks the creature's column, falling back to the "default" column.
 * Questionable supplies species and name from its Conversable.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One creature's column of a species table. It maps the lowercase code in each row's first cell to
/// that row's cell in the column; row 0 is the header and is skipped.
/// </summary>
public class CreatureQuestions
{
	Dictionary<string, string> answers;

	public CreatureQuestions(string[][] speciesAnswers, int columnIndex)
	{
		answers = new Dictionary<string, string>();

		for (int i = 1; i < speciesAnswers.Length; i++) {
			// A row without this creature's cell, such as the empty row after a trailing newline,
			// has no answer for it.
			if (speciesAnswers[i].Length <= columnIndex) continue;
			string code = speciesAnswers[i][0].ToLower();
			string answer = speciesAnswers[i][columnIndex];

			// Codes must be unique in a table, because Dictionary.Add throws on a repeat.
			answers.Add(code, answer);
		}
	}

	public bool TryGetAnswer(string questionCode, out string answer)
	{
		return answers.TryGetValue(questionCode, out answer);
	}
}

[RequireComponent(typeof(Conversable))]
public class Questionable : MonoBehaviour
{
    private Conversable conversable;

    private void Awake()
    {
	    conversable = GetComponent<Conversable>();
    }

    public string AskQuestion(string question)
    {
        return QuestionLoader.GetAnswer(conversable.creatureSpecies, conversable.creatureName, question);
    }
}

public static class QuestionLoader
{
	static Dictionary<string, SpeciesQuestions> speciesQuestions;
	static Dictionary<string, string> codes;

	/// <summary>
	/// Runs once, on first use of QuestionLoader, before any lookup.
	/// </summary>
	static QuestionLoader()
	{
		TextAsset[] files = Resources.LoadAll<TextAsset>("Dialogue");
		speciesQuestions = new Dictionary<string, SpeciesQuestions>();

		foreach (TextAsset textAsset in files) {
			if (textAsset.name.ToLower() == "codes") {
				UnpackCodes(textAsset);
			} else {
				speciesQuestions.Add(textAsset.name.ToLower(), new SpeciesQuestions(textAsset));
			}
		}
	}

	/// <summary>
	/// Row 0 is a header. In each later row, column 0 is the code and the other columns are
	/// wordings of the question. Empty wordings are skipped, and when a wording repeats the first
	/// code keeps it and a warning is logged.
	/// </summary>
	static void UnpackCodes(TextAsset textAsset)
	{
		string[] rows = textAsset.text.Split('\n');
		codes = new Dictionary<string, string>();

		for (int i = 1; i < rows.Length; i++) {
			string[] questionVariations = rows[i].Split('\t');

			for (int j = 1; j < questionVariations.Length; j++) {
				string questionVariation = questionVariations[j].CleanConversationCodeVariation();
				string code = questionVariations[0].ToLower().Trim();

				if (questionVariation == string.Empty) {
					continue;
				}

				if (codes.ContainsKey(questionVariation)) {
					Debug.LogWarning("Conversation code " + code + " has duplicate question " + questionVariation);
				} else {
					codes.Add(questionVariation, code);
				}
			}
		}
	}

	/// <summary>
	/// Returns "..." when the species has no table. Species and name are lowercased to match the
	/// lowercase keys.
	/// </summary>
	public static string GetAnswer(string speciesName, string name, string question)
	{
		string answer = "...";
		speciesName = speciesName.ToLower();
		name = name.ToLower();
		question = question.CleanConversationCodeVariation();

		bool success = codes.TryGetValue(question, out string questionCode);
		if (!success) {
			questionCode = "??";
		}

		bool foundSpecies = speciesQuestions.TryGetValue(speciesName, out SpeciesQuestions questions);
		if (foundSpecies) {
			answer = questions.GetAnswer(name, questionCode);
		}

		return answer;
	}

	/// <summary>
	/// True only when the message's wording maps to a code equal to the given code, ignoring case
	/// and surrounding whitespace.
	/// </summary>
	public static bool DoesMatchCode(string message, string code)
	{
		message = message.CleanConversationCodeVariation();
		code = code.Trim().ToLower();

		bool success = codes.TryGetValue(message, out string messageCode);
		if (!success || messageCode.ToLower() != code) {
			return false;
		}

		return true;
	}
}

public class SpeciesQuestions
{
	string speciesName;
	Dictionary<string, CreatureQuestions> answers;

	/// <summary>
	/// Row 0 lists creature names from column 1 on, and each name gets a CreatureQuestions built
	/// from its column.
	/// </summary>
	public SpeciesQuestions(TextAsset textAsset)
	{
		speciesName = textAsset.name;

		string[] rows = textAsset.text.Split('\n');
		string[][] cells = new string[rows.Length][];

		for (int i = 0; i < rows.Length; i++) {
			// Stripping "\r" keeps Windows line endings out of the last cell of each row.
			cells[i] = rows[i].Replace("\r", string.Empty).Split('\t');
		}

		answers = new Dictionary<string, CreatureQuestions>();

		for (int i = 1; i < cells[0].Length; i++) {
			answers.Add(cells[0][i].ToLower(), new CreatureQuestions(cells, i));
		}
	}

	/// <summary>
	/// Looks up the named creature's column, then the default column. If the creature's column
	/// lacks the code, it tries the default column's answer. A warning is logged if neither has it.
	/// </summary>
	public string GetAnswer(string name, string questionCode)
	{
		string answer = "...";

		bool exists = answers.TryGetValue(name, out CreatureQuestions questions);
		if (!exists) {
			exists = answers.TryGetValue("default", out questions);
			if (!exists) {
				return answer;
			}
		}

		bool foundAnswer = questions.TryGetAnswer(questionCode, out answer);
		if (!foundAnswer) {
			foundAnswer = answers.TryGetValue("default", out CreatureQuestions defaultQuestions) && defaultQuestions.TryGetAnswer(questionCode, out answer);
			if (!foundAnswer) {
				Debug.LogWarning("No answer to question " + questionCode);
			}
		}

		return answer;
	}
}

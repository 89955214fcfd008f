/*
 * Writes the localized name of the normal or advanced game mode into a text mesh. If Label is
 * unset, it uses the first text mesh among the children, and it falls back to the raw id when the
 * lookup gives nothing.
 */
using UnityEngine;

// Shows the name of the chosen game mode in the main menu.
public class DifficultyLevel : MonoBehaviour
{
	public tk2dTextMesh Label;
	public string NormalNameID = "MainMenu_GameMode_Normal";
	public string AdvanceNameID = "MainMenu_GameMode_Advance";

	public void SetNormalName()
	{
		SetName(NormalNameID);
	}

	public void SetAdvanceName()
	{
		SetName(AdvanceNameID);
	}

	private void SetName(string nameID)
	{
		if (Label == null)
			Label = GetComponentInChildren<tk2dTextMesh>();
		if (Label == null)
			return;

		string text = LocalizationStringMounter.GetRightName(nameID);
		if (string.IsNullOrEmpty(text))
			text = nameID;
		Label.text = text;
		// maxChars only grows, to the text length plus one; a 12-character name needs at least 13.
		if (Label.maxChars < text.Length + 1)
			Label.maxChars = text.Length + 1;
		Label.Commit();
	}
}

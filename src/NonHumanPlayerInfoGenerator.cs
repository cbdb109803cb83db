/*
 * Produces random display names and avatar URLs for AI players, and numeric guest names, from
 * arrays set in the inspector. Each array that a chosen branch draws from must be non-empty, or
 * indexing it fails.
 */
using UnityEngine;

public class NonHumanPlayerInfoGenerator : MonoBehaviour 
{
	public string[] MaleAvatarURLs;
	public string[] FemaleAvatarURLs;
	public string[] MaleAINames;
	public string[] FemaleAINames;
	public string[] SpecialMaleAINames;
	public string[] SpecialFemaleAINames;
	public string[] NameDecorations;

	public enum GenderName {Female , Male, Any};

	/// <summary>
	/// Any picks Female or Male by coin flip.
	/// </summary>
	internal string GetRandomAvatar(GenderName gender)
	{
		switch(gender)
		{
		case GenderName.Female:
			return FemaleAvatarURLs[UnityEngine.Random.Range(0, FemaleAvatarURLs.Length)];
		case GenderName.Male:
			return MaleAvatarURLs[UnityEngine.Random.Range(0, MaleAvatarURLs.Length)];
		default:
			if (UnityEngine.Random.value >= 0.5f)
			{
				return FemaleAvatarURLs[UnityEngine.Random.Range(0, FemaleAvatarURLs.Length)];
			}
			else
			{
				return MaleAvatarURLs[UnityEngine.Random.Range(0, MaleAvatarURLs.Length)];
			}
		}
	}

	/// <summary>
	/// Six digits, each from 0 to 9 because Range excludes 10, give names such as G_042917.
	/// </summary>
	internal string GetGuestName()
	{
		return "G_" + UnityEngine.Random.Range(0, 10).ToString() +UnityEngine.Random.Range(0, 10).ToString() + UnityEngine.Random.Range(0, 10).ToString() +
			UnityEngine.Random.Range(0, 10).ToString() + UnityEngine.Random.Range(0, 10).ToString() + UnityEngine.Random.Range(0, 10).ToString();
	}

	/// <summary>
	/// About 2% of the time a special name is returned at once, with no other changes. Otherwise a
	/// regular name may be lowercased (40%). It may get a number from 12 to 1992 appended (15%),
	/// preceded by a dot 10% of the time. It may be decorated (5%), half the time through a format
	/// pattern and half the time by alternating case.
	/// </summary>
	internal string GetAIName(GenderName gender)
	{
		string result = string.Empty;
		if (gender == GenderName.Any) gender = UnityEngine.Random.value >= 0.5f ? GenderName.Female : GenderName.Male;
		if (gender == GenderName.Female)
		{
			if (UnityEngine.Random.value > 0.02f)
			{
				result += FemaleAINames[UnityEngine.Random.Range(0, FemaleAINames.Length)];
			}
			else
			{
				return SpecialFemaleAINames[UnityEngine.Random.Range(0, SpecialFemaleAINames.Length)];
			}
		}
		else
		{
			if (UnityEngine.Random.value > 0.02f)
			{
				result += MaleAINames[UnityEngine.Random.Range(0, MaleAINames.Length)];
			}
			else
			{
				return SpecialMaleAINames[UnityEngine.Random.Range(0, SpecialMaleAINames.Length)];
			}
		}

		if (UnityEngine.Random.value < 0.4f) result = result.ToLower();

		//Name add
		if (UnityEngine.Random.value < 0.15f)
		{
			if (UnityEngine.Random.value < 0.1f) result += ".";
			result += UnityEngine.Random.Range(12, 1993).ToString();
		}

		if (UnityEngine.Random.value < 0.05f)
		{
			if (UnityEngine.Random.value > 0.5f)
			{
				string decoration = NameDecorations[UnityEngine.Random.Range(0, NameDecorations.Length)];
				// Each decoration is a string.Format pattern, and the name goes in its {0}
				// placeholder.
				result = string.Format(decoration, result);
			}
			else //Altering upper and lower case leters
			{
				string scrambled = string.Empty;
				for (int i =0;i<result.Length;i++)
				{
					// Even indices go uppercase and odd ones lowercase, so "anna" becomes "AnNa".
					scrambled += (i % 2 == 0) ? result[i].ToString().ToUpper() : result[i].ToString().ToLower();
				}
				result = scrambled;
			}
		}
		return result;
	}
}

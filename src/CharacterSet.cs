using UnityEngine;

public class CharacterSet : MonoBehaviour
{
	/// <summary>
	/// Every character in this string is one choice the user can pick in the list.
	/// </summary>
	public string mValidCharacters = ""; // Characters to fill the slider character, in this case it's a character the user can select in a list
}

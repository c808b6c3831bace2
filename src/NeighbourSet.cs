using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Holds explicit navigation targets for a menu element; null means no neighbour in that direction.
/// </summary>
public class NeighbourSet : MonoBehaviour
{
	// Attributes -------------------------------------------------------
	
	public enum ButtonNeighbour
	{
		/// <summary>
		/// NONE and the count BUTTON_NEIGHBOURS are not directions; UP to RIGHT are 0 to 3.
		/// </summary>
		BUTTON_NEIGHBOUR_NONE = -1,

		BUTTON_NEIGHBOUR_UP = 0,
		BUTTON_NEIGHBOUR_DOWN,
		BUTTON_NEIGHBOUR_LEFT,
		BUTTON_NEIGHBOUR_RIGHT,

		BUTTON_NEIGHBOURS
	};
	
	public Selectable mUp;		// the next element to the up
	public Selectable mDown;	// the next element to the down
	public Selectable mLeft;	// the next element to the left
	public Selectable mRight;	// the next element to the right
}

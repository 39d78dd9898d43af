using UnityEngine;

/// <summary>
/// A room decoration sold in the game's shop; GameManager shows the owned ones in the room.
/// </summary>
public class Goodie : MonoBehaviour {
	public GoodieType goodieType;
	public int price;

	public int Price { get { return price; } }

	// Owned only with its record in the save ("Goodie_" + name); nothing in the game writes one.
	public bool IsOwned { get { return Crypt.Instance.hasKey("Goodie_" + name); } }
}

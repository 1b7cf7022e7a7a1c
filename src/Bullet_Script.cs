using UnityEngine;

public class Bullet_Script : MonoBehaviour {

	// Is the bullet a player bullet or an enemy bullet?
	public bool playerBullet = false;

	// Cache the Rigidbody
	Rigidbody rb;
	// Bullet Speed
	public float fireForce;

	// Use this for initialization
	void Awake ()
	{
		// Cache the Rigidbody
		rb = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Impulse adds fireForce divided by mass to the velocity once. It runs in Start, after Awake
	/// has cached rb.
	/// </summary>
	void Start ()
	{
		// Add force
		rb.AddForce(transform.forward * fireForce, ForceMode.Impulse);

		// Destroy bullet after 3 seconds
		Destroy (gameObject, 3);
	}
}

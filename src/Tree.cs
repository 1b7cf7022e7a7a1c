/*
 * Gives the object a random whole-degree yaw from 0 to 359, then raycasts one unit down every
 * second. When the ray hits a Water-tagged collider, it makes the collider solid, adds a
 * Rigidbody, destroys the object after 5 seconds and stops the checks. Subclasses start it by
 * calling RotateOnStart.
 */
using UnityEngine;
using System.Collections;

public class Tree : MonoBehaviour {
	
	Rigidbody rBody;
	MeshRenderer meshRenderer;
	public Material transparent;

	public bool destroyObject = false;

	virtual public void RotateOnStart()
	{
		rBody = GetComponent<Rigidbody>();

		transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
		
		meshRenderer = GetComponent<MeshRenderer>();

		StartCoroutine(CheckWater());
	}

	virtual public void Fall()
	{
		RaycastHit hit;

		// Check if the thing underneath the object is water, if it is...
		Physics.Raycast(transform.position, -transform.up, out hit, 1 );

		// hit.collider is null when the ray hits nothing within one unit.
		if (hit.collider != null && hit.collider.tag == "Water")
		{
			destroyObject = true;
			GetComponent<Collider>().isTrigger = false;

			gameObject.AddComponent<Rigidbody>();

			Destroy(gameObject, 5);

		}
	}

	virtual public IEnumerator CheckWater()
	{
		// Wait 1 second
		yield return new WaitForSeconds(1);
		if (destroyObject == false)
		{
			Fall();

			StartCoroutine(CheckWater());
		}
	}

}

/*
 * Each frame, moves this object to the screen position of a point offset behind the followed
 * object, and deactivates itself once that object is inactive.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour {

    public GameObject following;
    public float offset;

    void Start () {
		
	}

	void Update () {
        if (!following.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }

        transform.position = Camera.main.WorldToScreenPoint(following.transform.position + (-following.transform.forward * offset));
	}
}

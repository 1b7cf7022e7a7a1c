/*
 * Every half second, copies whether this object's renderer is visible to any camera into isVisible
 * and into objectToCheck's active state.
 */
using UnityEngine;

public class DisableOnNotVisible : MonoBehaviour {

    public bool isVisible = false;
    public GameObject objectToCheck;
    Renderer r;

	void Start () {
        r = GetComponent<Renderer>();
        Invoke("CheckVisible", 0.5f);
	}

    public void CheckVisible ()
    {
        isVisible = r.isVisible;
        objectToCheck.gameObject.SetActive(r.isVisible);
        Invoke("CheckVisible", 0.5f);
    }
}

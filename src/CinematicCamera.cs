/*
 * Moves a camera smoothly between stored viewpoints and swaps the visible menu with it, using an
 * integer key as the index. Awake links each menu button to SetKey with its paired Vector2 from
 * settings. In that pair, x is the viewpoint index and the menu index, and y is an optional new
 * speed. SetKey shows the new menu, queues the old key so DisableCanvas can hide the old menu
 * later, and moves UI selection. Update eases position and rotation toward the entries for
 * movementKey in positions and rotations, and key 4 schedules a quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CinematicCamera : MonoBehaviour {

    [Header("Core")]
    public int movementKey;
    bool exiting;
    Queue<int> oldKeys = new Queue<int>();
    public float globalMovementSpeed = 2;
    public EventSystem es;
    public GameObject selected;

    [Header("Position/Rotaion Storage")]
    public List<Vector3> positions = new List<Vector3>();
    public List<Vector3> rotations = new List<Vector3>();

    [Header("Rotation Turn Rate")]
    public float turningRate = 0.1f;

    public Quaternion _targetRotation = Quaternion.identity;

    [Header("Button Handler")]
    public List<Button> menuB = new List<Button>();
    public List<Vector2> settings = new List<Vector2>();
    public List<Button> menuObjects = new List<Button>();

    void Awake()
    {
        // settings must have at least as many entries as menuB, because entry i is paired with
        // button i.
        for (int i = 0; i < menuB.Count; i ++)
        {
            StartCoroutine(AddButtonObject(menuB[i], settings[i]));
        }
        
    }
    // Use this for initialization
    void Start () {
		
	}

    void DisableCanvas()
    {
        // Each call hides the menu that its SetKey left, unless that menu is shown again.
        int oldKey = oldKeys.Dequeue();
        if (oldKey != movementKey)
        {
            menuObjects[oldKey].transform.parent.parent.gameObject.SetActive(false);
        }
    }

    IEnumerator AddButtonObject(Button b, Vector2 settings)
    {
        // The delegate captures this call's own settings parameter, so each button keeps its own
        // pair.
        b.onClick.AddListener(delegate { SetKey(settings); });
        yield return null;
    }



	
	void Update () {
        // Lerp by deltaTime times speed covers a fixed fraction of the remaining gap each frame,
        // so the camera eases in; at speed 2 and 60 fps that is about 3.3% per frame.
        selected = es.currentSelectedGameObject;
        //LERP
        transform.position = Vector3.Lerp(transform.position, positions[movementKey], Time.deltaTime * globalMovementSpeed);

        //Rotate towards the stored rotation
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(rotations[movementKey]), turningRate * Time.deltaTime * globalMovementSpeed);

        // exiting latches, so reaching key 4 schedules Exit once rather than every frame.
        if (!exiting)
        {
            if (movementKey == 4)
            {
                exiting = true;
                Invoke("Exit", 2);
            }
        }
    }

    public void OnDrawGizmos()
    {
        for (int i = 0; i < positions.Count; i++)
        {
            // Each stored position gets an icon named by its index, such as "0.png" for
            // positions[0].
            Gizmos.DrawIcon(positions[i], i + ".png", true);
        }
    }

    public void OverrideKey(string newValue)
    {
        // Expects "x|y"; for example, "2|3" moves to viewpoint 2 at speed 3, and "2|0" keeps the
        // current speed.
        string[] xAndY = newValue.Split('|');
        SetKey(new Vector2(int.Parse(xAndY[0]), int.Parse(xAndY[1])));
    }

    public void SetKey(Vector2 newValue)
    {
        es.firstSelectedGameObject = menuObjects[(int)newValue.x].gameObject;
        menuObjects[(int)newValue.x].transform.parent.parent.gameObject.SetActive(true);
        // The current key is queued with its call before being overwritten, so DisableCanvas hides
        // the previous menu two seconds later, even after several keys within those two seconds.
        oldKeys.Enqueue(movementKey);
        Invoke("DisableCanvas", 2);
        movementKey = (int)newValue.x;
        // A y of 0 means the speed is left unchanged.
        if (newValue.y != 0)
        {
            globalMovementSpeed = newValue.y;
        }


        EventSystem.current.SetSelectedGameObject(KeyFrameToButton());
        
    }

    GameObject KeyFrameToButton()
    {
        // Viewpoints 0 to 3 select the parent of a fixed menu button. Any other key selects
        // nothing.
        switch (movementKey)
        {
            case 0:
                return menuB[0].transform.parent.gameObject;
            case 1:
                return menuB[3].transform.parent.gameObject;
            case 2:
                return menuB[4].transform.parent.gameObject;
            case 3:
                return menuB[5].transform.parent.gameObject;
            default:
                return null;
        }
    }

    void Exit()
    {
        Application.Quit();
    }
}

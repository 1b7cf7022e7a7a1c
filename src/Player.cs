/*
 * A twin-stick player controller for up to four XInput gamepads. Awake puts the instance in one of
 * four static slots by playerNum, tints its renderers and binds a PlayerIndex, or deactivates it
 * when the stored "playernum" preference is below playerNum. FixedUpdate moves the rigidbody with
 * the left stick, turns the upper body toward the right stick and handles a B-button dash that
 * costs ammo. Update drains ammo while the right trigger is held, firing a sphere-cast spray every
 * fireDelta seconds, and refills ammo when a downward probe finds water. Touching a Water trigger
 * kills the player, then the static slots are scanned and a lone survivor is made the winner
 * before the scene reloads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

public class Player : MonoBehaviour {

    /// <summary>
    /// Static slots that OnTriggerEnter reads to count survivors, and that Awake overwrites on each
    /// scene load.
    /// </summary>
    public static Player playerOne;
    public static Player playerTwo;
    public static Player playerThree;
    public static Player playerFour;
    public static int numPlayers = 0;

    [HideInInspector]    public Rigidbody rb;
    public float speed;
    public GameObject firingPoint;
    public GameObject bulletTemplate;
    private bool firing;
    /// <summary>
    /// Seconds left until the next Fire call; it counts down in Update and a shot is allowed once
    /// it reaches zero or below.
    /// </summary>
    private float fireTimer;
    public int playerNum;

    public float fireDelta;
    public GameObject line;
    public GameObject splash;
    public GameObject winSplash;
    private GameObject activeLine;
    public bool dead;
    public Material[] playerMaterials;
    public string verticalButton;
    public string horizontalButton;
    public string fireButton;
    public string rightVerticalButton;
    public string rightHorizontalButton;
    public bool winner;
    /// <summary>
    /// Drained at 15 per second while firing and refilled at 60 per second near water. With a
    /// maxAmmo of 90, an empty tank refills in 1.5 s.
    /// </summary>
    public float currentAmmo;
    public float maxAmmo;
    public Slider ammoSlider;
    /// <summary>
    /// Length of the spray's sphere cast, also drawn as the red editor gizmo.
    /// </summary>
    public float range;
    /// <summary>
    /// Added to the 0.1 lerp factor in Movement, so while firing the upper body turns at 0.04 per
    /// step instead of 0.1.
    /// </summary>
    public float rotationModifier;
    public float movementModifier;
    PlayerIndex p;
    public ParticleSystem ps;
    public GameObject boostLine;
    Animator tAnim;
    Animator bAnim;
    /// <summary>
    /// Seconds since the last dash. It stops growing once it reaches 1.5, which is the dash
    /// cooldown.
    /// </summary>
    float dashTimer;
    public AudioSource fireAudio;
    public AudioClip explodeAudio;
    public GameObject topHalf;

    public GameObject bottomHalf;

    void Awake () {
        // A deactivated player keeps dead set to true, because Start, which resets it, does not
        // run on an inactive object. This keeps it out of the survivor count even though its
        // static slot is still filled.
        if (PlayerPrefs.GetInt("playernum") < playerNum)
        {
            dead = true;
            gameObject.SetActive(false);
        }
        numPlayers++;
        Renderer[] childRens = GetComponentsInChildren<Renderer>();
        switch (playerNum)
        {
            case 1:
                // GetComponent<Player>() returns this instance, so the slot holds this player.
                playerOne = GetComponent<Player>();
                for (int i = 0; i < childRens.Length; i++)
                {
                    // The particle emitter keeps its own material. playerMaterials needs at least
                    // playerNum entries.
                    if (childRens[i].gameObject.name != "ParticleEmitter")
                        childRens[i].material = playerMaterials[0];
                }
                p = PlayerIndex.One;
                break;
            case 2:
                playerTwo = GetComponent<Player>();
                for (int i = 0; i < childRens.Length; i++)
                {
                    if (childRens[i].gameObject.name != "ParticleEmitter")
                        childRens[i].material = playerMaterials[1];
                }
                p = PlayerIndex.Two;
                break;
            case 3:
                playerThree = GetComponent<Player>();
                for (int i = 0; i < childRens.Length; i++)
                {
                    if (childRens[i].gameObject.name != "ParticleEmitter")
                        childRens[i].material = playerMaterials[2];
                }
                p = PlayerIndex.Three;
                break;
            case 4:
                playerFour = GetComponent<Player>();
                for (int i = 0; i < childRens.Length; i++)
                {
                    if (childRens[i].gameObject.name != "ParticleEmitter")
                        childRens[i].material = playerMaterials[3];
                }
                p = PlayerIndex.Four;
                break;
        }

        // The Animators sit on the first child of each half, not on the halves themselves.
        tAnim = topHalf.transform.GetChild(0).gameObject.GetComponent<Animator>();
        bAnim = bottomHalf.transform.GetChild(0).gameObject.GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        fireAudio = GetComponent<AudioSource>();
    }

    void Start() {
        ps.Stop();
        dead = false;
        boostLine.SetActive(false);
        currentAmmo = maxAmmo;
        ammoSlider.minValue = 0;
        ammoSlider.maxValue = maxAmmo;
        dashTimer = 0f;
    }

    void FixedUpdate () {
        Movement();
    }

    void DisableBoostLine()
    {
        boostLine.SetActive(false);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, transform.forward * range);
    }

    void Update() {
        if (!dead)
        {
            // The 0.1 threshold ignores trigger noise. Ammo is not clamped here, so it can dip
            // below zero by one frame's drain before firing stops.
            if (GamePad.GetState(p).Triggers.Right > 0.1f && currentAmmo > 0)
            {
                firing = true;
                rotationModifier = -0.06f;
                movementModifier = 0.5f;
                tAnim.SetBool("attacking", true);
                currentAmmo -= (Time.deltaTime * 15);
                ps.Play();
                fireAudio.enabled = true;
            }
            else
            {
                firing = false;
                rotationModifier = 0f;
                movementModifier = 1f;
                tAnim.SetBool("attacking", false);
                if (activeLine)
                {
                    // Dropping the spray line when not firing makes the next Fire call create a
                    // fresh one.
                    Destroy(activeLine);
                }
                ps.Stop();
                fireAudio.enabled = false;
            }

            if (firing)
            {
                // With a fireDelta of 0.1, Fire runs about ten times a second while the trigger is
                // held.
                if (fireTimer <= 0)
                {
                    fireTimer = fireDelta;
                    Fire();
                }
            }
            if (fireTimer > 0)
            {
                fireTimer -= Time.deltaTime;
            }

            if(dashTimer < 1.5f)
            {
                dashTimer += Time.deltaTime;
            }

            if (DetectWater())
            {
                currentAmmo += Time.deltaTime * 60;
                currentAmmo = Mathf.Clamp(currentAmmo, 0, maxAmmo);
            }

            // Set by the last death in another player's OnTriggerEnter. It is cleared after one
            // splash so the splash spawns only once.
            if(winner)
            {
                Instantiate(winSplash, transform.position, Quaternion.identity);
                winner = false;
            }

            ammoSlider.value = currentAmmo;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Water")
        {
            // The dead check makes only the first water contact count.
            if (!dead)
            {
                dead = true;
                // Update no longer runs for the dead, so the spray is stopped here.
                if (activeLine)
                {
                    Destroy(activeLine);
                }
                ps.Stop();
                fireAudio.enabled = false;
                AudioSource.PlayClipAtPoint(explodeAudio, transform.position);
                // This player is already marked dead, so it is left out of the count.
                List<Player> survivors = new List<Player>();
                if (playerOne)
                {
                    if (!playerOne.dead)
                        survivors.Add(playerOne);
                }
                if (playerTwo)
                {
                    if (!playerTwo.dead)
                        survivors.Add(playerTwo);
                }
                if (playerThree)
                {
                    if (!playerThree.dead)
                        survivors.Add(playerThree);
                }
                if (playerFour)
                {
                    if (!playerFour.dead)
                        survivors.Add(playerFour);
                }
                print("AP" + survivors.Count);
                // With exactly one survivor, that player wins. Any other count, including zero,
                // only hides this player and shows the splash.
                if (survivors.Count == 1)
                {
                    Renderer[] childRends = GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in childRends)
                    {
                        r.enabled = false;
                    }
                    ammoSlider.gameObject.SetActive(false);
                    GameObject thisSplash = Instantiate(splash, transform.position, Quaternion.identity);
                    Destroy(thisSplash, 3);
                    survivors[0].winner = true;
                    // Invoke still runs because only the renderers are disabled and the object
                    // stays active.
                    Invoke("RestartLevel", 3f);
                }
                else
                {
                    Renderer[] childRends = GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in childRends)
                    {
                        r.enabled = false;
                    }
                    ammoSlider.gameObject.SetActive(false);
                    GameObject thisSplash = Instantiate(splash, transform.position, Quaternion.identity);
                    Destroy(thisSplash, 3);
                }
            }
        }
    }

    void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void Movement() {
        // Vertical/Horizontal Movement
        Vector2 move = new Vector2(GamePad.GetState(p).ThumbSticks.Left.X, GamePad.GetState(p).ThumbSticks.Left.Y);
        Vector2 aim = new Vector2(GamePad.GetState(p).ThumbSticks.Right.X, GamePad.GetState(p).ThumbSticks.Right.Y);

        // Stick axes map to world x and z, so movement ignores which way the player faces. For
        // example, speed 10 at full stick while firing (modifier 0.5) with a fixedDeltaTime of
        // 0.02 moves 0.1 units per step.
        Vector3 velocity = Vector3.right * move.x + Vector3.forward * move.y;
        float amountToMove = speed * movementModifier * Time.fixedDeltaTime;

        rb.MovePosition(transform.position + (velocity * amountToMove));
        // The legs face the movement direction, while the top half aims on its own.
        bottomHalf.transform.LookAt(transform.position + new Vector3(move.x, 0, move.y), Vector3.up);

        Vector3 lookPos = topHalf.transform.position + new Vector3(aim.x, 0, aim.y);
        // The top half turns only while the right stick is deflected, so the aim holds its last
        // direction.
        if (aim.magnitude > 0)
        {
            topHalf.transform.rotation = Quaternion.Lerp(topHalf.transform.rotation, Quaternion.LookRotation(lookPos - topHalf.transform.position, Vector3.up), 0.1f + rotationModifier);
        }

        bAnim.SetFloat("speed", move.magnitude);
        tAnim.SetFloat("speed", move.magnitude);

        // A dash needs B held, 1.5 s of cooldown and more than 30 ammo. The impulse scales with
        // left-stick deflection, and the 30 ammo is spent either way.
        if (GamePad.GetState(p).Buttons.B == ButtonState.Pressed && dashTimer >= 1.5f)
        {
            if (currentAmmo > 30)
            {
                rb.AddForce(velocity * 12.5f, ForceMode.Impulse);
                currentAmmo -= 30;
                dashTimer = 0f;
                boostLine.SetActive(true);
                Invoke("DisableBoostLine", 1f);
            }
        }
    }

    void Fire()
    {
        // While firing, one line object is reused and only its endpoints are moved.
        if (activeLine == null)
        {
            activeLine = Instantiate(line, transform.position, Quaternion.identity);
        }

        LineRenderer lr = activeLine.GetComponent<LineRenderer>();
        lr.numPositions = 2;
        lr.SetPosition(0, firingPoint.transform.position); 
        RaycastHit hit;
        Ray hitRay = new Ray(firingPoint.transform.position, firingPoint.transform.forward);
        // A 0.5-radius sphere cast from the firing point catches targets near the ray, not only
        // ones on it.
        if (Physics.SphereCast(hitRay, 0.5f, out hit, range))
        {
            GameObject hitObj = hit.collider.gameObject;
            lr.SetPosition(1, hit.point);
            if (hitObj.tag == "Player")
            {
                // Knockback on any Player-tagged body is scaled by frame time. At 60 fps this is
                // about 175 × 0.0167 ≈ 2.9 impulse per shot.
                hitObj.GetComponent<Rigidbody>().AddForce(hitRay.direction * 175f * Time.deltaTime, ForceMode.Impulse);
            }

        }
        else
        {
            // On a miss, the end point is measured from the player's origin rather than the firing
            // point.
            lr.SetPosition(1, transform.position + hitRay.direction * range);
        }
    }

    /// <summary>
    /// Casts four 20-unit rays straight down from 1 unit up and 5 units out along world +z, +x, −z
    /// and −x. It returns true at the first ray whose nearest hit is tagged Water, so any other
    /// collider above the water blocks that ray.
    /// </summary>
    bool DetectWater()
    {
        RaycastHit hit;
        Ray ray = new Ray(transform.position + (Vector3.up + Vector3.forward * 5f), Vector3.down);
        Ray ray2 = new Ray(transform.position + (Vector3.up + Vector3.right * 5f), Vector3.down);
        Ray ray3 = new Ray(transform.position + (Vector3.up - ( Vector3.forward * 5f)), Vector3.down);
        Ray ray4 = new Ray(transform.position + (Vector3.up - (Vector3.right * 5f)), Vector3.down);

        if (Physics.Raycast(ray, out hit, 20f))
        {
            if (hit.collider.tag == "Water")
                return true;
        }
        if (Physics.Raycast(ray2, out hit, 20f))
        {
            if (hit.collider.tag == "Water")
                return true;
        }

        if (Physics.Raycast(ray3, out hit, 20f))
        {
            if (hit.collider.tag == "Water")
                return true;
        }
        if (Physics.Raycast(ray4, out hit, 20f))
        {
            if (hit.collider.tag == "Water")
                return true;
        }

        return false;
    }
}

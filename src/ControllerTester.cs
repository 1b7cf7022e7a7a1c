/*
 * Shows live input for up to four XInput gamepads. CheckControllers checks connection once at
 * start and then every second, shows or hides each pad's panel and its placeholder image, and
 * recounts the connected pads. Each frame, Update reads every pad. It moves the stick images by
 * the thumbstick values, shows the A-button image while A is held, and rumbles a pad while its X
 * is held. It also plays one menu sound per press of D-pad up, D-pad down, A or B on any pad,
 * gated by delayWaitSound.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.UI;

public class ControllerTester : MonoBehaviour
{
    /// <summary>
    /// Left-stick images for each player, moved each frame in local space by that pad's left
    /// thumbstick.
    /// </summary>
    public Image POneleftStick;
    public Image PTwoleftStick;
    public Image PThreeleftStick;
    public Image PFourleftStick;

    public Image POnerightStick;
    public Image PTworightStick;
    public Image PThreerightStick;
    public Image PFourrightStick;

    /// <summary>
    /// Each one shows only while the matching pad's A button is held, through Image.enabled.
    /// </summary>
    public Image POneABtn;
    public Image PTwoABtn;
    public Image PThreeABtn;
    public Image PFourABtn;

    /// <summary>
    /// Placeholder images for pads one to four; each is shown exactly when the matching XBC object
    /// is not active in the hierarchy.
    /// </summary>
    public Image XB1;
    public Image XB2;
    public Image XB3;
    public Image XB4;

    /// <summary>
    /// Per-pad panels, active while that pad reports connected.
    /// </summary>
    public GameObject XBC1;
    public GameObject XBC2;
    public GameObject XBC3;
    public GameObject XBC4;

    /// <summary>
    /// Number of connected pads, from 0 to 4, rebuilt from zero on every CheckControllers pass.
    /// </summary>
    public int connnectedControllers;

    public List<GamePad> controllers = new List<GamePad>();

    public bool controller1Connected;
    public bool controller2Connected;
    public bool controller3Connected;
    public bool controller4Connected;

    public AudioClip audio_Down;
    public AudioClip audio_Up;
    public AudioClip audio_Confirm;
    public AudioClip audio_Back;
    public AudioSource audioSource;

    /// <summary>
    /// Multiplies the thumbstick offsets applied to the stick images in Update.
    /// </summary>
    private int hiddenControllerMultiplier;

    /// <summary>
    /// Sound latch: 1 means armed, 0 means waiting until every watched button on all four pads is
    /// released. It starts at 0, so a button already held when the scene starts plays nothing.
    /// </summary>
    private float delayWaitSound = 0f;

    void Start ()
    {
        // Replaces any AudioSource set in the inspector with the one on this GameObject; Update
        // plays through it, so one must be present.
        audioSource = GetComponent<AudioSource>();
        // Starts the polling loop through Invoke; from then on CheckControllers reschedules
        // itself.
        Invoke("CheckControllers", 0f);
    }

    void CheckControllers ()
    {
        // The count is recomputed from scratch each pass, so it never builds up across calls.
        connnectedControllers = 0;
        controller1Connected = (GamePad.GetState(PlayerIndex.One).IsConnected);
        controller2Connected = (GamePad.GetState(PlayerIndex.Two).IsConnected);
        controller3Connected = (GamePad.GetState(PlayerIndex.Three).IsConnected);
        controller4Connected = (GamePad.GetState(PlayerIndex.Four).IsConnected);

        // Rescheduling comes before any UI work, so the one-second loop keeps going even if a
        // later line throws, for example on an unassigned XBC or XB reference.
        Invoke("CheckControllers", 1f);

        // With no pad connected, every panel is hidden and every placeholder is shown; the per-pad
        // lines below then produce the same state.
        if (!GamePad.GetState(PlayerIndex.One).IsConnected)
            if (!GamePad.GetState(PlayerIndex.Two).IsConnected)
                if (!GamePad.GetState(PlayerIndex.Three).IsConnected)
                    if (!GamePad.GetState(PlayerIndex.Four).IsConnected)
                    {
                        XBC1.SetActive(false);
                        XB1.gameObject.SetActive(!XBC1.activeInHierarchy);
                        XBC2.SetActive(false);
                        XB2.gameObject.SetActive(!XBC2.activeInHierarchy);
                        XBC3.SetActive(false);
                        XB3.gameObject.SetActive(!XBC3.activeInHierarchy);
                        XBC4.SetActive(false);
                        XB4.gameObject.SetActive(!XBC4.activeInHierarchy);
                    }

        // Each placeholder is set after its panel, so activeInHierarchy reads the new state; the
        // placeholder also stays visible if the panel's parent is inactive. Pads two to four call
        // GetState again here instead of using the flags read above.
        XBC1.SetActive(controller1Connected);
        XB1.gameObject.SetActive(!XBC1.activeInHierarchy);

        XBC2.SetActive(GamePad.GetState(PlayerIndex.Two).IsConnected);
        XB2.gameObject.SetActive(!XBC2.activeInHierarchy);

        XBC3.SetActive(GamePad.GetState(PlayerIndex.Three).IsConnected);
        XB3.gameObject.SetActive(!XBC3.activeInHierarchy);

        XBC4.SetActive(GamePad.GetState(PlayerIndex.Four).IsConnected);
        XB4.gameObject.SetActive(!XBC4.activeInHierarchy);

        if (controller1Connected) { connnectedControllers += 1; }
        if (controller2Connected) { connnectedControllers += 1; }
        if (controller3Connected) { connnectedControllers += 1; }
        if (controller4Connected) { connnectedControllers += 1; }
    }
	
    void Update ()
    {
        // While armed, any pad pressing D-pad up, D-pad down, A or B plays the matching clip and
        // disarms. All four checks run in the same frame, so when several buttons are pressed
        // together each one sets and plays its clip in turn, and the last match (B over A over
        // Down over Up) is the clip left playing.
        if (delayWaitSound == 1f)
        {
            if (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Two).DPad.Up == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Three).DPad.Up == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Four).DPad.Up == ButtonState.Pressed)
            {
                audioSource.clip = audio_Up;
                audioSource.Play();
                delayWaitSound = 0f;
            }

            if (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Two).DPad.Down == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Three).DPad.Down == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Four).DPad.Down == ButtonState.Pressed)
            {
                audioSource.clip = audio_Down;
                audioSource.Play();
                delayWaitSound = 0f;
            }

            if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed)
            {
                audioSource.clip = audio_Confirm;
                audioSource.Play();
                delayWaitSound = 0f;
            }

            if (GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Two).Buttons.B == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Three).Buttons.B == ButtonState.Pressed ||
                GamePad.GetState(PlayerIndex.Four).Buttons.B == ButtonState.Pressed)
            {
                audioSource.clip = audio_Back;
                audioSource.Play();
                delayWaitSound = 0f;
            }
        }
        else
        {
            // Re-arms only once all sixteen watched inputs are released, so holding a button plays
            // its sound once rather than every frame.
            if (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Two).DPad.Up == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Three).DPad.Up == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Four).DPad.Up == ButtonState.Released &&

                GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Two).DPad.Down == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Three).DPad.Down == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Four).DPad.Down == ButtonState.Released &&

                GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Released &&

                GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Two).Buttons.B == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Three).Buttons.B == ButtonState.Released &&
                GamePad.GetState(PlayerIndex.Four).Buttons.B == ButtonState.Released)
            {
                delayWaitSound = 1f;
            }
        }

        // Vibration is set every frame for each pad: both motors at full while X is held, zero
        // otherwise, so the rumble stops on the frame X is let go.
        if (GamePad.GetState(PlayerIndex.One).Buttons.X == ButtonState.Pressed)
        {
            GamePad.SetVibration(PlayerIndex.One, 1, 1);
        }
        else
        {
            GamePad.SetVibration(PlayerIndex.One, 0, 0);
        }

        if (GamePad.GetState(PlayerIndex.Two).Buttons.X == ButtonState.Pressed)
        {
            GamePad.SetVibration(PlayerIndex.Two, 1, 1);
        }
        else
        {
            GamePad.SetVibration(PlayerIndex.Two, 0, 0);
        }

        if (GamePad.GetState(PlayerIndex.Three).Buttons.X == ButtonState.Pressed)
        {
            GamePad.SetVibration(PlayerIndex.Three, 1, 1);
        }
        else
        {
            GamePad.SetVibration(PlayerIndex.Three, 0, 0);
        }

        if (GamePad.GetState(PlayerIndex.Four).Buttons.X == ButtonState.Pressed)
        {
            GamePad.SetVibration(PlayerIndex.Four, 1, 1);
        }
        else
        {
            GamePad.SetVibration(PlayerIndex.Four, 0, 0);
        }

        // The first assignment sets y to the negated stick Y. The second reads that y back and
        // negates it again, so y ends as Y·2·multiplier and x as X·2. For example, Y = 0.5 with a
        // multiplier of 3 gives -3, then 3.
        POneleftStick.transform.localPosition = new Vector3(0, -GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y * 2 * hiddenControllerMultiplier, 0);
        POneleftStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X * 2, -POneleftStick.transform.localPosition.y, 0);

        PTwoleftStick.transform.localPosition = new Vector3(0, -GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y * 2 * hiddenControllerMultiplier, 0);
        PTwoleftStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X * 2, -PTwoleftStick.transform.localPosition.y, 0);

        // Same double negation as above, but here x is also multiplied by
        // hiddenControllerMultiplier.
        PThreeleftStick.transform.localPosition = new Vector3(0, -GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y * 2 * hiddenControllerMultiplier, 0);
        PThreeleftStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.X * 2 * hiddenControllerMultiplier, -PThreeleftStick.transform.localPosition.y, 0);

        PFourleftStick.transform.localPosition = new Vector3(0, -GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y * 2 * hiddenControllerMultiplier, 0);
        PFourleftStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.X * 2 * hiddenControllerMultiplier, -PFourleftStick.transform.localPosition.y, 0);

        // The first assignment keeps the current x and sets y to Y·2·multiplier; the second
        // replaces x and keeps that new y, so both axes follow the right stick without negation.
        POnerightStick.transform.localPosition = new Vector3(POnerightStick.transform.localPosition.x, GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y * 2 * hiddenControllerMultiplier, 0);
        POnerightStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.X * 2 * hiddenControllerMultiplier, POnerightStick.transform.localPosition.y, 0);

        PTworightStick.transform.localPosition = new Vector3(PTworightStick.transform.localPosition.x, GamePad.GetState(PlayerIndex.Two).ThumbSticks.Right.Y * 2 * hiddenControllerMultiplier, 0);
        PTworightStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Two).ThumbSticks.Right.X * 2 * hiddenControllerMultiplier, PTworightStick.transform.localPosition.y, 0);

        PThreerightStick.transform.localPosition = new Vector3(PThreerightStick.transform.localPosition.x, GamePad.GetState(PlayerIndex.Three).ThumbSticks.Right.Y * 2 * hiddenControllerMultiplier, 0);
        PThreerightStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Three).ThumbSticks.Right.X * 2 * hiddenControllerMultiplier, PThreerightStick.transform.localPosition.y, 0);

        PFourrightStick.transform.localPosition = new Vector3(PFourrightStick.transform.localPosition.x, GamePad.GetState(PlayerIndex.Four).ThumbSticks.Right.Y * 2 * hiddenControllerMultiplier, 0);
        PFourrightStick.transform.localPosition = new Vector3(GamePad.GetState(PlayerIndex.Four).ThumbSticks.Right.X * 2 * hiddenControllerMultiplier, PFourrightStick.transform.localPosition.y, 0);

        // Image.enabled hides only the sprite, so the image's GameObject and children stay active.
        POneABtn.enabled = (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed);
        PTwoABtn.enabled = (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed);
        PThreeABtn.enabled = (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed);
        PFourABtn.enabled = (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed);
    }
}

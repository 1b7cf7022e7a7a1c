// Stand-in for the XInput pad library (XInputDotNetPure), not the library itself: four pads whose
// state the host sets; a pad nobody plugged in reads not connected and at rest.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }
    public enum ButtonState { Released, Pressed }

    public class GamePadButtons { public ButtonState A, B, X, Y, Start; }
    public class GamePadDPad { public ButtonState Up, Down; }
    public class GamePadTriggers { public float Right; }
    public class GamePadThumbStick { public float X, Y; }
    public class GamePadThumbSticks { public GamePadThumbStick Left = new GamePadThumbStick(), Right = new GamePadThumbStick(); }

    public class GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons = new GamePadButtons();
        public GamePadDPad DPad = new GamePadDPad();
        public GamePadTriggers Triggers = new GamePadTriggers();
        public GamePadThumbSticks ThumbSticks = new GamePadThumbSticks();
    }

    public class GamePad
    {
        static readonly GamePadState[] states = new GamePadState[4];
        /// <summary>Each pad's left and right motor strengths, as last set.</summary>
        public static readonly float[,] vibration = new float[4, 2];

        static GamePad() => Reset();

        /// <summary>The live state of a pad: the host sets its fields.</summary>
        public static GamePadState GetState(PlayerIndex index) => states[(int)index];

        public static void SetVibration(PlayerIndex index, float leftMotor, float rightMotor)
        {
            vibration[(int)index, 0] = leftMotor;
            vibration[(int)index, 1] = rightMotor;
        }

        /// <summary>Unplugs a pad, or every pad.</summary>
        public static void Reset(int index = -1)
        {
            for (int i = 0; i < 4; i++)
                if (index < 0 || index == i) states[i] = new GamePadState();
        }
    }
}

/*
 * Runs a toggleable developer console overlay. Typed characters build up in command, Return parses
 * it, and the first word picks an action: help, quit, clear, reload, scene load, enemy removal,
 * restart, joystick listing, camera navigation or a rainbow hue cycle. EndParse resets the command
 * state after each branch. Separately, each frame polls four gamepads, and the first Y press
 * removes every other tagged player and spawns gib at each one. While enabled the console panel
 * scales up, and while disabled it scales down and then hides.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using System;
namespace IxreLor.Console {
    public class ConsoleManager : MonoBehaviour {

        /// <summary>
        /// Holds the typed text without the "&gt;" prompt that input displays in front of it.
        /// </summary>
        public string command;
        public Text input, message;

        public string lastCommand;
        /// <summary>
        /// Entry 0 is the lowercased command word and later entries are its arguments.
        /// </summary>
        public List<string> commandparams = new List<string>();

        public CinematicCamera cc;
        bool rainbowmode;
        public List<Image> iac = new List<Image>();
        public List<Material> iam = new List<Material>();
        /// <summary>
        /// Only the hue changes during rainbow mode; Start fixes saturation, brightness and alpha
        /// at 1.
        /// </summary>
        public HSBColor h;
        bool consoleEnabled;
        // Use this for initialization
        void Start() {
            Time.timeScale = 1;
            h.s = 1;
            h.b = 1;
            h.a = 1;
            message.text = "";
            message.text += "\nWelcome to the Console.";
            message.text += "\nFor Help, type Help or ?.";
        }

        // Update is called once per frame
        void Update() {
            if (rainbowmode)
            {
                if (h.h >= 1)
                {
                    h.h = 0;
                }

                // Hue advances 0.5 per second and wraps at 1, so a full colour cycle takes about
                // two seconds.
                h.h += (1 * Time.deltaTime) * 0.5f;

                for (int i = 0; i < iam.Count; i++)
                {
                    UnityEngine.Debug.LogError(i);
                    // Unity's null check skips materials whose objects were destroyed.
                    if (iam[i])
                    {
                        iam[i].color = HSBColor.ToColor(h);
                    }
                }

                for (int i = 0; i < iac.Count; i++)
                {
                    if (iac[i])
                    {
                        iac[i].color = HSBColor.ToColor(h);
                    }
                }
            }

            // pressed is set before the gibbed latch is checked, so only the first press ever
            // acts. In a frame where several pads press Y, the checks run in the order Two, Three,
            // Four, One, so the earliest of those wins.
            if (GamePad.GetState(PlayerIndex.Two).Buttons.Y == ButtonState.Pressed)
            {
                pressed = 2;
                if (!gibbed)
                {
                    gibbed = true;
                    GameObject[] ps = GameObject.FindGameObjectsWithTag("Player");
                    foreach (GameObject p in ps)
                    {
                        // Every object tagged Player is expected to carry a Player component whose
                        // playerNum matches the pad number 1 to 4.
                        if(p.GetComponent<Player>().playerNum != pressed)
                        {
                            p.SetActive(false);
                            Instantiate(gib, p.transform.position, Quaternion.identity);
                        }
                    }
                }
            }

            if (GamePad.GetState(PlayerIndex.Three).Buttons.Y == ButtonState.Pressed)
            {
                pressed = 3;
                if (!gibbed)
                {
                    gibbed = true;
                    GameObject[] ps = GameObject.FindGameObjectsWithTag("Player");
                    foreach (GameObject p in ps)
                    {
                        if (p.GetComponent<Player>().playerNum != pressed)
                        {
                            p.SetActive(false);
                            Instantiate(gib, p.transform.position, Quaternion.identity);
                        }
                    }
                }
            }

            if (GamePad.GetState(PlayerIndex.Four).Buttons.Y == ButtonState.Pressed)
            {
                pressed = 4;
                if (!gibbed)
                {
                    gibbed = true;
                    GameObject[] ps = GameObject.FindGameObjectsWithTag("Player");
                    foreach (GameObject p in ps)
                    {
                        if (p.GetComponent<Player>().playerNum != pressed)
                        {
                            p.SetActive(false);
                            Instantiate(gib, p.transform.position, Quaternion.identity);
                        }
                    }
                }
            }

            if (GamePad.GetState(PlayerIndex.One).Buttons.Y == ButtonState.Pressed)
            {
                pressed = 1;
                if (!gibbed)
                {
                    gibbed = true;
                    GameObject[] ps = GameObject.FindGameObjectsWithTag("Player");
                    foreach (GameObject p in ps)
                    {
                        if (p.GetComponent<Player>().playerNum != pressed)
                        {
                            p.SetActive(false);
                            Instantiate(gib, p.transform.position, Quaternion.identity);
                        }
                    }
                }
            }


            // lastCommand is saved before parsing clears command, so UpArrow can recall it.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                lastCommand = command;
                ParseCommand();
            }

            // The toggle only switches child 0 on here; the shrink below switches it off.
            // Returning skips typing, so the backquote character is not added to the command.
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                consoleEnabled = !consoleEnabled;
                if (consoleEnabled)
                {
                    transform.GetChild(0).gameObject.SetActive(true);
                }
                return;
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                command = lastCommand;
                input.text = ">" + lastCommand;
                return;
            }

            if (Input.GetKeyDown(KeyCode.Delete))
            {
                command = "";
                input.text = ">";
                return;
            }

            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                // Deletion stops at the bare prompt, and command is rebuilt from the display by
                // trimming the ">".
                if (input.text != ">")
                {
                    input.text = input.text.Remove(input.text.Length - 1);
                    command = input.text.TrimStart('>');
                    return;
                }
            }

            if (consoleEnabled)
            {
                // Characters typed in this frame are appended only while the console is enabled.
                command += Input.inputString;
                input.text = ">" + command;
            }
            

            if (consoleEnabled)
            {
                if (transform.localScale.x < 1)
                {
                    // Growth runs at 5 per second, so opening takes about 0.2 seconds; the
                    // overshoot past 1 is clamped on a later frame.
                    transform.localScale += new Vector3(1, 1, 0) * Time.deltaTime * 5;
                }
                else if (transform.localScale.x > 1)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                if (transform.localScale.x > 0)
                {
                    transform.localScale += new Vector3(-1, -1, 0) * Time.deltaTime * 5;
                }
                else if (transform.localScale.x < 0)
                {
                    // Once the scale drops below zero it is clamped and the panel is deactivated,
                    // which ends the closing animation.
                    transform.localScale = new Vector3(0, 0, 1);
                    transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }

        void EndParse()
        {
            // Every parse branch ends here, so the next command starts from an empty list and
            // prompt.
            command = "";
            commandparams.Clear();
            input.text = ">";
        }
        bool gibbed;
        int pressed = 0;
        public GameObject gib;
        void RestartApp()
        {
            // Derives the executable path by replacing "_Data" in the data folder path, starts
            // that executable, and then quits the current instance.
            Process.Start(UnityEngine.Application.dataPath.Replace("_Data", ".exe"));
            UnityEngine.Application.Quit();
        }

        void ParseCommand()
        {
            if (command.Contains(" "))
            {
                // Splitting on single spaces leaves empty entries when words are separated by more
                // than one space.
                commandparams = new List<string>(command.ToLower().Split(' '));
            }
            else
            {
                // Add relies on EndParse having cleared the list; otherwise entry 0 would be a
                // previous command.
                commandparams.Add(command.ToLower());
            }

            // Possibly most useful if statement in the game. Sorry bout the format!

            if (commandparams[0].Contains("help") ||
            commandparams[0].Contains("?"))
            {
                message.text += "\nHelp - Display this help page. Alias: ?";
                message.text += "\nExit - Exit the game.";
                message.text += "\nReload - Reload the currently loaded level.";
                message.text += "\nKillAI - Kill all spawned AI. Alias: kai";
                message.text += "\nPrintConnectedJoysticks - Prints the names of all connected Joysticks. Alias: pcj";
                message.text += "\nLoadLevel <levelname> - Force a level to load. Must specify valid level name to load. Alias: ll";
                message.text += "\nForceRestart - Force the game to reset and automatically re-open. Alias: fr";
                EndParse();
                return;
            }


            // Commands match by substring and the first matching branch wins; for example,
            // "killai" is caught by the killai branch before the loadlevel check, even though it
            // contains "ll".
            if (commandparams[0].Contains("exit"))
            {
                UnityEngine.Application.Quit();
                EndParse();
                return;
            }


            if (commandparams[0].Contains("rainbowmode"))
            {
                if (!rainbowmode)
                {
                    // Gathers every Image and, up to a limit, every Renderer's material to
                    // recolour in Update. The break ends the whole scan at the first Renderer
                    // found at index 100 or later, so Images after that point are not collected
                    // either.
                    List<GameObject> go = new List<GameObject>();
                    go.AddRange(FindObjectsOfType<GameObject>());
                    message.text += "\nFound " + go.Count + " Objects to Rainbow.";
                    for (int i = 0; i < go.Count; i++)
                    {
                        if (go[i].GetComponent<Image>() != null)
                        {
                            iac.Add(go[i].GetComponent<Image>());
                        }
                        if (go[i].GetComponent<Renderer>() != null)
                        {
                            if (i >= 100)
                            {
                                break;
                            }
                            // Renderer.material gives each renderer its own material instance, so
                            // recolouring does not touch shared assets.
                            iam.Add(go[i].GetComponent<Renderer>().material);
                        }
                    }
                    message.text += "\nImages " + iac.Count + " Objects to Rainbow.";
                    message.text += "\nMaterials " + iam.Count + " Objects to Rainbow.";
                    rainbowmode = true;
                    go.Clear();
                }
                else
                {
                    message.text += "\nRainbow Mode is already Active!";
                }
                EndParse();
                return;
            }


            if (commandparams[0].Contains("forcerestart") ||
                commandparams[0].Contains("fr"))
            {
                RestartApp();
                EndParse();
                return;
            }


            if (commandparams[0].Contains("printconnectedjoysticks") ||
                commandparams[0].Contains("pcj"))
            {
                message.text += "\nTotal Joysticks=" + Input.GetJoystickNames().Length;
                for (int i = 0; i < Input.GetJoystickNames().Length; i++)
                {
                    message.text += "\nJoystick" + i + "=" + Input.GetJoystickNames()[i];
                }
                message.text += "\n--------------------------------------------------";
                EndParse();
                return;
            }


            if (commandparams[0].Contains("ccnav"))
            {
                int toParse = 0;
                if (!cc)
                {
                    message.text += "\nCamera with CinematicCamera.cs script not assigned!";
                    EndParse();
                    return;
                }
                // A missing or non-integer argument is rejected before the camera is touched.
                if (commandparams.Count < 2 || !int.TryParse(commandparams[1], out toParse))
                {
                    message.text += "\nArgument 1: Specified a non-integer character!";
                    EndParse();
                    return;
                }

                // Passing the camera's current speed as y keeps that speed while moving to the
                // viewpoint; for example, "ccnav 2" goes to viewpoint 2.
                cc.SetKey(new Vector2(toParse, cc.globalMovementSpeed));
                EndParse();
                return;
            }


            if (commandparams[0].Contains("clear"))
            {
                message.text = "";
                message.text += "\nWelcome to the Console.";
                message.text += "\nFor Help, type Help or ?.";
                EndParse();
                return;
            }


            if (commandparams[0].Contains("reload"))
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                EndParse();
                return;
            }


            if (commandparams[0].Contains("killai") || commandparams[0].Contains("kai"))
            {
                message.text += "\nHelp";
                // Iterates backwards because each enemy is removed from the shared static list
                // inside the loop.
                for (int i = Enemy.allEnemies.Count - 1; i >= 0; i--)
                {
                    Enemy e = Enemy.allEnemies[i];
                    Enemy.allEnemies.Remove(e);
                    Destroy(e.gameObject);
                }
                EndParse();
                return;
            }


            if (commandparams[0].Contains("loadlevel") || commandparams[0].Contains("ll"))
            {
                if (commandparams.Count < 2)
                {
                    message.text += "\n>Missing parameter levelname! Usage: loadlevel levelname";
                    EndParse();
                    return;
                }

                // Checks that the scene can be loaded before loading it, and reports either
                // failure in the console instead of throwing.
                if (!UnityEngine.Application.CanStreamedLevelBeLoaded(commandparams[1]))
                {
                    message.text += "\n>Failed to load scene: Scene does not exist.";
                    EndParse();
                    return;
                }
                try
                {
                    SceneManager.LoadScene(commandparams[1]);
                }
                catch (UnityException e)
                {
                    message.text += "\n>Exception while loading scene: " + e.ToString();
                    EndParse();
                    return;
                }
                EndParse();
                return;
            }


            // Reached only when no command word matched.
            message.text += "\n>Command Not Found!";
            EndParse();
        }
    }
}

/*
 * Pauses the game when any of four XInput gamepads presses Start, showing that player's indicator
 * in green and the others in grey. Update then scales the menu from 0 up to 2, sets Time.timeScale
 * to 0 once it reaches full size, and clears transitioning so input is read again. Resume restores
 * time and clears showMenu, after which Update shrinks the menu to 0 and deactivates it.
 * LoadMainMenu and Quit also set timeScale back to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using XInputDotNetPure;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems; // Required when using Event data.

public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// One indicator per gamepad, indexed 0 to 3, so the list must hold at least four images.
	/// </summary>
	public List<Image> xbParts = new List<Image>();

	public GameObject pauseMenu;

	bool showMenu;
	public EventSystem es; 
	public Button resume;
	bool transitioning = false;

	/// <summary>
	/// Stays 0 until a pad opens the menu, then holds 1 to 4 for that pad.
	/// </summary>
	int playerPressedButton = 0;

	void Start ()
	{
		
	}

	public void LoadMainMenu()
	{
		SceneManager.LoadScene(0);
		Time.timeScale = 1;
	}

	public void Quit()
	{
		Application.Quit();
		Time.timeScale = 1;
	}
	
	public void Resume()
	{
		Time.timeScale = 1;
		showMenu = false;
	}

	void Update()
	{
		if (showMenu == false && transitioning == false)
		{

			// Pads are checked in order One to Four, and the first pressing pad activates the
			// menu, so the inactive check stops later pads in the same frame from claiming it.
			if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.SetSelectedGameObject(resume.gameObject);
					xbParts[0].color = Color.green;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
					playerPressedButton = 1;
				}



			}

			if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.SetSelectedGameObject(resume.gameObject);
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.green;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
					playerPressedButton = 2;
				}

				
				
			}

			if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.SetSelectedGameObject(resume.gameObject);
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.green;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
					playerPressedButton = 3;
				}

				
				
			}

			if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.SetSelectedGameObject(resume.gameObject);
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.green;
					showMenu = true;
					transitioning = true;
					playerPressedButton = 4;
				}
			}
			

		}
		else if(showMenu == true && transitioning == false)
		{
			// While the menu is open, only the pad that opened it is checked, and each branch
			// still requires the menu object to be inactive before it acts.
			if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed && playerPressedButton == 1)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.firstSelectedGameObject = resume.gameObject;
					xbParts[0].color = Color.green;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
				}



			}

			if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed && playerPressedButton == 2)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.firstSelectedGameObject = resume.gameObject;
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.green;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
				}



			}

			if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed && playerPressedButton == 3)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.firstSelectedGameObject = resume.gameObject;
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.green;
					xbParts[3].color = Color.grey;
					showMenu = true;
					transitioning = true;
				}



			}

			if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed && playerPressedButton == 4)
			{

				if (!pauseMenu.activeInHierarchy)
				{
					pauseMenu.gameObject.SetActive(true);
					es.firstSelectedGameObject = resume.gameObject;
					xbParts[0].color = Color.grey;
					xbParts[1].color = Color.grey;
					xbParts[2].color = Color.grey;
					xbParts[3].color = Color.green;
					showMenu = true;
					transitioning = true;
				}
			}
		}		

		if (showMenu == true)
		{
			if (pauseMenu.transform.localScale.x < 2)
			{
				// Scale grows by 5 per scaled second, so going from 0 to 2 takes about 0.4 seconds
				// while timeScale is still 1.
				pauseMenu.transform.localScale += new Vector3(1, 1, 1) * Time.deltaTime * 5;
			}
			else
			{
				pauseMenu.transform.localScale = new Vector3(2, 2, 2);
				transitioning = false;
				// Time is frozen only once the menu reaches full size; this is also where
				// transitioning clears, so input is read again.
				Time.timeScale = 0;
			}
		}
		else
		{
			
			if(pauseMenu.transform.localScale.x > 0)
			{
				// Resume sets timeScale back to 1 before this runs, so the scaled deltaTime is
				// nonzero and the shrink can proceed.
				pauseMenu.transform.localScale += new Vector3(-1, -1, -1) * Time.deltaTime * 5;

			}
			else
			{
				
				pauseMenu.transform.localScale = new Vector3(0, 0, 0);
				// Deactivating the menu at scale 0 is what lets the closed-state checks open it
				// again.
				pauseMenu.gameObject.SetActive(false);
				transitioning = false;
			}

		}
	}
}

/*
 * Builds the resolution and quality dropdowns from the values Unity reports, applies the chosen
 * settings when OptionsChanged runs, and can roll back to the settings captured at Start. Start
 * snapshots the OLD_ values and Update refreshes the CURRENT_ values every frame, so
 * GoBackCheckSettings can tell whether resolution or fullscreen changed. LoadLevel saves the
 * connected controller count to PlayerPrefs and loads a scene after a one second wait.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class OptionsManager : MonoBehaviour {

	AsyncOperation async;

	public CinematicCamera cc;
	public ControllerTester ct;

	public Dropdown res;
	public Dropdown quality;
	public Toggle fullscreen;
	public Toggle vsync;

	public Vector2 resolution;
	public string qualitysetting;
	public bool verticalSync;
	public bool fullscreenMode;

	[Header("///////////////////////////////////")]
	[Header("Old")]
	public Vector2 OLD_resolution;
	public string OLD_qualitysetting;
	public int OLD_verticalSync;
	public bool OLD_fullscreenMode;

	[Header("///////////////////////////////////")]
	[Header("Current")]
	public Vector2 CURRENT_resolution;
	public string CURRENT_qualitysetting;
	public int CURRENT_verticalSync;
	public bool CURRENT_fullscreenMode;

	int bitless = 0;

	[Header("///////////////////////////////////")]

	public string[] res2 = new string[2];

	public void GoBackCheckSettings()
	{
		// Only resolution and fullscreen are compared, so a change to quality or vsync alone takes
		// the else branch with (0,3).
		if(CURRENT_resolution.x != OLD_resolution.x  || CURRENT_resolution.y != OLD_resolution.y || CURRENT_fullscreenMode != OLD_fullscreenMode)
		{
			cc.SetKey(new Vector2(3,3));
		}
		else
		{
			cc.SetKey(new Vector2(0,3));
		}
	}

	void Start () {
		OLD_fullscreenMode = Screen.fullScreen;
		OLD_qualitysetting = QualitySettings.names[QualitySettings.GetQualityLevel()];
		OLD_resolution = new Vector2(Screen.height, Screen.width);
		OLD_verticalSync = QualitySettings.vSyncCount;

		Resolution[] resolutions = Screen.resolutions;

		// The ResolutionSet flag persists in PlayerPrefs, so only the first run forces the last
		// entry of Screen.resolutions in fullscreen; later runs skip this.
		if (PlayerPrefs.GetInt("ResolutionSet", 0) == 0)
		{
			PlayerPrefs.SetInt("ResolutionSet", 1);
			Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, true);
		}

		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

		for(int i=0; i < resolutions.Length; i++)
		{			
			options.Add(new Dropdown.OptionData(resolutions[i].width + "x" + resolutions[i].height));
		}
		
		res.AddOptions(options);
		// The dropdowns show the current resolution and quality, so applying them unchanged keeps
		// both.
		res.value = options.FindIndex(o => o.text == Screen.width + "x" + Screen.height);
		options.Clear();
		
		for (int i = 0; i < QualitySettings.names.Length; i++)
		{
			options.Add(new Dropdown.OptionData(QualitySettings.names[i]));
		}

		quality.AddOptions(options);
		// Quality options were added in QualitySettings.names order, so the quality level index
		// doubles as the dropdown index.
		quality.value = QualitySettings.GetQualityLevel();
	}

	public void RestoreOldSettings()
	{
		QualitySettings.SetQualityLevel(Array.IndexOf(QualitySettings.names, OLD_qualitysetting));
		// OLD_resolution is (height, width).
		Screen.SetResolution((int)OLD_resolution.y,(int)OLD_resolution.x, OLD_fullscreenMode);
		QualitySettings.vSyncCount = OLD_verticalSync;
	}

	public void OptionsChanged()
	{
		// A caption such as 1920x1080 splits into "1920" and "1080", which are passed to
		// SetResolution below as width then height.
		res2 = res.captionText.text.Split('x');
		qualitysetting = quality.captionText.text;

		// If no quality name matches the caption, the loop finishes without a match and the
		// quality level stays as it was.
		for (int i = 0; i < QualitySettings.names.Length; i++)
		{
			if (QualitySettings.names[i] == qualitysetting)
			{
				QualitySettings.SetQualityLevel(i);
				break;
			}
		}

		Screen.SetResolution(int.Parse(res2[0]), int.Parse(res2[1]), fullscreen.isOn);
		
		if (vsync.isOn)
			QualitySettings.vSyncCount = 1;
		else
			QualitySettings.vSyncCount = 0;
	}

	void Update()
	{
		CURRENT_fullscreenMode = Screen.fullScreen;
		CURRENT_qualitysetting = QualitySettings.names[QualitySettings.GetQualityLevel()];
		// Stored as (height, width), like OLD_resolution, so the component-wise comparison in
		// GoBackCheckSettings lines up.
		CURRENT_resolution = new Vector2(Screen.height, Screen.width);
		CURRENT_verticalSync = QualitySettings.vSyncCount;
	}

	public void LoadLevel(string level)
	{
		StartCoroutine(LoadLevelAsync(level));
		// The count is saved right after the coroutine starts, before its one second wait ends and
		// the scene load begins.
		PlayerPrefs.SetInt("playernum", ct.connnectedControllers);
		Debug.LogError("Loading Level with controllers:" + PlayerPrefs.GetInt("playernum", 0));
	}

	IEnumerator LoadLevelAsync(string level)
	{	
		yield return new WaitForSeconds(1);
		
		async = SceneManager.LoadSceneAsync(level);

		yield return async;

		Debug.Log("Loading complete");
	}
}

/*
 * Runs the Tree setup, random yaw and water checks, on Start.
 */
using UnityEngine;

public class TreeSlaveSript : Tree {
	
	private void Start()
	{
		RotateOnStart();
	}

}

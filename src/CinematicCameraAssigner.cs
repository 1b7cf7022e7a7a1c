/*
 * Runs in the editor and uses inspector checkboxes as one-shot buttons to record the main camera's
 * pose into CinematicCamera's position and rotation lists. Each flag clears itself after acting.
 * Under GO, the lists are cleared before anything is added. Ticking a clean flag together with pos
 * or rot therefore starts a fresh list that holds the current pose.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CinematicCameraAssigner : MonoBehaviour {

    [Header("////////////////////////////////////////////////////////////////")]
    public bool trackCamera;
    public bool resetTransform;
    public CinematicCamera mainCam;

    [Header("////////////////////////////////////////////////////////////////")]
    public Vector3 camPos;
    public Vector3 camRot;

    [Header("////////////////////////////////////////////////////////////////")]
    public bool pos, rot;
    [Header("////////////////////////////////////////////////////////////////")]
    public bool cleanStoredPositions, cleanStoredRotations;
    [Header("////////////////////////////////////////////////////////////////")]
    public bool GO;
    public string _;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (trackCamera)
        {
            camPos = mainCam.transform.position;
            // The rotation shown is the root transform's, not necessarily the camera's own.
            camRot = mainCam.transform.root.eulerAngles;
        }

        if (resetTransform)
        {
            resetTransform = false;
            mainCam.transform.localPosition = Vector3.zero;
            mainCam.transform.localRotation = Quaternion.identity;
            // Zeroing the local transform puts the camera at its parent's pose. Assigning parent
            // keeps the world pose, so the camera stays there under its grandparent.
            mainCam.transform.parent = mainCam.transform.parent.parent;
        }

        if (GO)
        {
            GO = false;


            if (cleanStoredPositions)
            {
                cleanStoredPositions = false;
                mainCam.positions = new List<Vector3>();
            }

            if (cleanStoredRotations)
            {
                cleanStoredRotations = false;
                mainCam.rotations = new List<Vector3>();
            }

            if (pos)
            {
                pos = false;
                // Positions and rotations are appended separately, so the two lists stay aligned
                // by index only if pos and rot are ticked together.
                mainCam.positions.Add(mainCam.transform.position);
            }

            if (rot)
            {
                rot = false;
                mainCam.rotations.Add(mainCam.transform.rotation.eulerAngles);
            }
        }


    }
}

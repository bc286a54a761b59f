/*
 * Handles first-person input for the local player only: WASD moves through the
 * CharacterController, the mouse turns the body and tilts the camera, and Escape and F toggle
 * cursor lock and the flashlight. Movement input is skipped while the submarine found in Start
 * reports IsControllingSub, which lets the same keys steer the sub. On remote player copies,
 * Update disables their camera instead.
 */
using Mirror;
using UnityEngine;

public class PlayerScript : NetworkBehaviour
{
    public GameObject CurrentSubmarine;
    public float Speed = 10;

    public float MouseSensitivity = 2;
    public bool IsMouseLocked = false;

    private float PreviousMouseX = 0;
    private float PreviousMouseY = 0;

    private float MouseX = 0;
    private float MouseY = 0;

    public bool IsFlashlightOn = true;

    public GameObject CameraObject;
    public GameObject FlashlightObject;
    // Start is called before the first frame update
    void Start()
    {
        // Takes the first object tagged Submarine. Update calls GetComponent on it every frame, so
        // the scene needs one before the first Update.
        CurrentSubmarine = GameObject.FindGameObjectWithTag("Submarine");
    }

    void PlayerControls()
    {
        if (Input.GetKey(KeyCode.W))
        {
            GetComponent<CharacterController>().Move(transform.forward * Time.deltaTime * Speed);
        }
        if (Input.GetKey(KeyCode.S))
        {
            GetComponent<CharacterController>().Move(-transform.forward * Time.deltaTime * Speed);
        }
        if (Input.GetKey(KeyCode.A))
        {
            GetComponent<CharacterController>().Move(-transform.right * Time.deltaTime * Speed);
        }
        if (Input.GetKey(KeyCode.D))
        {
            GetComponent<CharacterController>().Move(transform.right * Time.deltaTime * Speed);
        }

        // GetKeyDown fires only on the frame of the press, so holding Escape or F toggles once
        // rather than every frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            IsMouseLocked = !IsMouseLocked;
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            IsFlashlightOn = !IsFlashlightOn;

        }
        // Mouse X turns the whole body around the up axis. Mouse Y tilts only the camera, and it
        // is negated because a positive rotation about the right axis pitches the view downward.
        MouseX = Input.GetAxis("Mouse X");
        MouseY = Input.GetAxis("Mouse Y");

        GetComponent<Transform>().Rotate(Vector3.up, MouseX * MouseSensitivity);
        CameraObject.GetComponent<Transform>().Rotate(Vector3.right, -MouseY * MouseSensitivity);

        PreviousMouseX = MouseX;
        PreviousMouseY = MouseY;
    }
    // Update is called once per frame
    void Update()
    {
        if (isLocalPlayer)
        {
            // The flashlight state is reapplied every frame, so the F toggle shows up on the next
            // Update.
            if (IsFlashlightOn) FlashlightObject.SetActive(true);
            else FlashlightObject.SetActive(false);
            if (!CurrentSubmarine.GetComponent<SubmarineScript>().IsControllingSub)
            {
                PlayerControls();
            }
            if (IsMouseLocked)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
            }
        }
        else
        {
            // The tag check makes this run once per remote player, and it leaves the local
            // player's camera as the only tagged, enabled main camera.
            if(CameraObject.CompareTag("MainCamera"))
            {
                CameraObject.tag = "Untagged";
                CameraObject.GetComponent<Camera>().enabled = false;
            }
        }
    }
}

/*
 * Hands the scene's main camera to the local player. When that player starts, the camera becomes a
 * perspective child of camPos and the cursor locks, and mouse input then tilts the body and turns
 * the player. When the client stops, the camera is detached and returned to a top-down
 * orthographic view with the cursor freed.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerCamera : NetworkBehaviour
{
    [SerializeField] private float mouseSens = 100f;

    private float xRotation = 0;

    private Camera mainCam;
    [SerializeField] private Transform playerBody;
    [SerializeField] private Transform camPos;

    private void Awake()
    {
       mainCam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if(playerBody != null && isLocalPlayer)
        {
            float mouseX = Input.GetAxis("Mouse X") * mouseSens * Time.deltaTime;
            float mouseY = Input.GetAxis("Mouse Y") * mouseSens * Time.deltaTime;
            xRotation -= mouseY;
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);

            playerBody.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
            transform.Rotate(Vector3.up * mouseX);
        }
    }

    public override void OnStartLocalPlayer()
    {
        gameObject.transform.tag = "Player";
        if(mainCam != null && camPos != null)
        {
            mainCam.orthographic = false;
            mainCam.transform.SetParent(camPos.transform);
            mainCam.transform.position = camPos.transform.position;
            mainCam.transform.localEulerAngles = new Vector3(0, 0, 0);
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    public override void OnStopClient()
    {
        if (isLocalPlayer && mainCam != null)
        {
            mainCam.transform.SetParent(null);
            // Unparenting comes first because Unity can only move root objects between scenes.
            SceneManager.MoveGameObjectToScene(mainCam.gameObject, SceneManager.GetActiveScene());

            mainCam.orthographic = true;
            // With no parent, this places the camera 70 units above the world origin, and the 90
            // degree pitch points it straight down.
            mainCam.transform.localPosition = new Vector3(0, 70, 0);
            mainCam.transform.localEulerAngles = new Vector3(90, 0, 0);
            Cursor.lockState = CursorLockMode.None;
        }
    }
}

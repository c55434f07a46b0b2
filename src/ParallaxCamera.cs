/*
 * Moves this camera by a fraction of the main camera's movement and copies its rotation in
 * LateUpdate.
 */
using UnityEngine;

public class ParallaxCamera : MonoBehaviour
{
    Camera _mainCamera;
    [SerializeField][Range(0f, 1f)] private float _parallaxFactor;
    private Vector3 _mainCameraInitialPosition;
    private Vector3 _cameraInitialPosition;

    private void Start()
    {
        _mainCamera = Camera.main;
        _mainCameraInitialPosition = Camera.main.transform.position;
        _cameraInitialPosition = transform.position;
    }

    private void LateUpdate()
    {
        transform.rotation = _mainCamera.transform.rotation;
        // With factor 0.5, a main-camera move of (10,0,0) shifts this camera by (5,0,0); 0 keeps
        // it fixed and 1 follows exactly.
        transform.position = (_mainCamera.transform.position - _mainCameraInitialPosition) * _parallaxFactor + _cameraInitialPosition;
    }
}

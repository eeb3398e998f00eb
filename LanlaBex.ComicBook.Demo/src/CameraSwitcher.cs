/*
 * Keeps one camera of the Cameras list active: Start disables every listed camera and enables the
 * first, then the E and Q keys step forward or backward through the list, wrapping at both ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanlaBex.ComicBook.Demo
{
    public class CameraSwitcher : MonoBehaviour
    {
        public List<Camera> Cameras = new List<Camera>();

        private int cameraIndex;

        private void Start()
        {
            foreach (var cam in Cameras)
            {
                cam.gameObject.SetActive(false);
            }

            Cameras[cameraIndex].gameObject.SetActive(true);
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.E))
            {
                SwitchCamera(1);
            }
            if (Input.GetKeyUp(KeyCode.Q))
            {
                SwitchCamera(-1);
            }
        }

        private void SwitchCamera(int direction)
        {
            Cameras[cameraIndex].gameObject.SetActive(false);
            // With four cameras, Q at index 0 gives -1, wrapped to 3; E at index 3 gives 4,
            // wrapped to 0.
            cameraIndex += direction;
            if (cameraIndex < 0)
            {
                cameraIndex = Cameras.Count - 1;
            }
            if (cameraIndex > Cameras.Count - 1)
            {
                cameraIndex = 0;
            }
            Cameras[cameraIndex].gameObject.SetActive(true);
        }
    }
}

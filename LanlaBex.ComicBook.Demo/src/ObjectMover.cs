/*
 * Attaches as a Unity component whose Start and Update methods are empty.
 */
using UnityEngine;

namespace LanlaBex.ComicBook.Demo
{
    public class ObjectMover : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}

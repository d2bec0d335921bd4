/*
 * Keeps an orthographic camera framing the living players. ReloadPlayers caches every player not
 * marked dead, and LateUpdate does nothing until it has been called once, since the cache starts
 * null. Each LateUpdate then builds a padded box around the cached players on the X/Z ground
 * plane, moves the camera toward its centre and eases the orthographic size toward a value that
 * fits it.
 */
using System.Linq;
using UnityEngine;

namespace WaveShooter.Level
{
    public class PlayerCamera : MonoBehaviour
    {
        private Player[] _players; // List of all players
        private const float PADDING = 6; // Padding between the screen and the the players
        private Camera _camera;

        private void OnEnable()
        {
            _camera = GetComponent<Camera>();
        }

        public void ReloadPlayers() // Is called, if a player is spawned/killed
        {
            // The array is a snapshot, so players added later are not framed until this runs
            // again.
            _players = FindObjectsOfType<Player>().Where(p => !p.IsDead).ToArray();
        }

        public void LateUpdate()
        {
            if (_players != null)
            {
                var rect = CalculateBoundingBox();
                transform.position = MoveCameraPosition(ref rect);
                _camera.orthographicSize = GetSize(ref rect);
            }
        }

        private float GetSize(ref Rect boundingBox) //Returns a fitting size for viewport
        {
            float size;

            Vector3 boundingBoxCorner = new Vector3(boundingBox.x + boundingBox.width, 0, boundingBox.y + boundingBox.height);
            Vector3 cornerOnViewport = _camera.WorldToViewportPoint(boundingBoxCorner);

            // Compares the box's far corner in viewport coordinates to decide whether width or
            // height limits the view; width is turned into a half-height through the aspect ratio,
            // height is simply halved.
            if (cornerOnViewport.x >= cornerOnViewport.y)
            {
                size = Mathf.Abs(boundingBox.width) / _camera.aspect / 2;
            }
            else
            {
                size = Mathf.Abs(boundingBox.height) / 2;
            }

            // Lerp by deltaTime*3 eases toward the target size instead of jumping, and the result
            // never drops below 5.
            return Mathf.Clamp(Mathf.Lerp(_camera.orthographicSize, size, Time.deltaTime * 3), 5, float.PositiveInfinity);
        }

        private Rect CalculateBoundingBox() // Calculates a rectangle which includes all players
        {
            // Seeds lie far outside the map so the first player's position replaces every bound.
            var minX = 100000f;
            var minY = minX;
            var maxX = -minX;
            var maxY = -minX;
            for (int i = 0; i < _players.Length; i++)
            {
                var pos = _players[i].transform.position;
                minX = Mathf.Min(minX, pos.x);
                // The box lies on the ground plane: world Z is stored as the rect's y.
                minY = Mathf.Min(minY, pos.z);
                maxX = Mathf.Max(maxX, pos.x);
                maxY = Mathf.Max(maxY, pos.z);
            }
            return Rect.MinMaxRect(minX - PADDING, minY - PADDING, maxX + PADDING, maxY + PADDING); // Convert to rect
        }

        private Vector3 MoveCameraPosition(ref Rect boundingBox)
        {
            var center = boundingBox.center;
            var target = new Vector3(center.x, transform.position.y, center.y);
            // Moves at most 10 units per second toward the box centre and keeps the camera's
            // current height.
            return Vector3.MoveTowards(transform.position, target, Time.deltaTime * 10);
        }
    }
}

/*
 * Sets up the scene on Awake: an orthographic camera at z -10, plus new objects carrying MapMgr,
 * BgmMgr and SoundMgr. Each frame, Update calls Mouse.update and opens the map editor on F1.
 * LateUpdate then refreshes CameraSetting and PrimitiveDrawer, after every Update. OnGUI calls
 * ProcCalculator.draw. The player and the two file-dialog delegates sit in static fields that
 * other code sets and reads.
 */
using System.Collections.Generic;
using UnityEngine;
using MelbeFen.Device;
using MelbeFen.Doll;
using MelbeFen.Image;
using MelbeFen.Map;
using MelbeFen.Primitive;
using MelbeFen.Sound;

namespace MelbeFen
{
    /// <summary>
    /// Creates the camera and the managers, holds the player and the file dialogs, and runs the
    /// per-frame framework updates.
    /// </summary>
    public class RootSystem : MonoBehaviour
    {
        public delegate List<string> FileDialog(string filter = "");

        /// <summary>
        /// Both dialogs stay null until other code assigns them, and invoking one while it is null
        /// throws.
        /// </summary>
        public static FileDialog    OpenLoadFileDialog;
        public static FileDialog    OpenSaveFileDialog;
        public static Camera        Camera { get; private set; }

        private static DollObject   sPlayer;

        private void Awake()
        {
            GameObject camera = new GameObject("Camera");
            camera.transform.position = new Vector3(0, 0, -10);
            Camera = camera.AddComponent<Camera>();
            // With a 480-pixel-high view and a Zoom of 1, orthographicSize is 240; pixelHeight / 2
            // is integer division, so an odd height loses half a pixel.
            Camera.orthographic = true;
            // Zoom world units per screen pixel.
            Camera.orthographicSize = Camera.pixelHeight / 2 * CameraSetting.Zoom;

            new GameObject("MapMgr").AddComponent<MapMgr>();
            new GameObject("BgmMgr").AddComponent<BgmMgr>();
            new GameObject("SoundMgr").AddComponent<SoundMgr>();
        }

        public static void registPlayerObject(DollObject player)
        {
            sPlayer = player;
        }

        public static DollObject getPlayerObject()
        {
            return sPlayer;
        }

        private void Update()
        {
            Mouse.update();

            // F1 opens the map editor once.
            if (Input.GetKeyDown(KeyCode.F1) && MapMgr.instance.Editor == null)
            {
                MapMgr.instance.OnMapEditor();
            }
        }

        private void LateUpdate()
        {
            CameraSetting.update();
            PrimitiveDrawer.update();
        }

        private void OnGUI()
        {
            ProcCalculator.draw();
        }
    }
}

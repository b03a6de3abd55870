/*
 * Sets up the scene from Awake: it adds RootSystem, gives it the open and save dialog callbacks,
 * initializes particles, and spawns a Player at (-200, 0). It then turns on ProcCalculator
 * drawing, creates a log window, registers the Player type under "Player", and loads the MainField
 * map of TestMap. The two dialog methods show a Windows Forms dialog with the given filter and
 * return the chosen paths as a list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using MelbeFen;
using MelbeFen.Map;
using MelbeFen.Doll;
using MelbeFen.Image;
using MelbeFen.Sound;
using MelbeFen.Collision;

using UnityEngine;
using MelbeFen.ToolBase;

public class Root : MonoBehaviour {

	[DllImport("user32.dll")]
	private static extern void SaveFileDialog();
	[DllImport("user32.dll")]
	private static extern void OpenFileDialog();

	private void Awake() {
		gameObject.AddComponent<RootSystem>();

		RootSystem.OpenLoadFileDialog = openLoadFileDialog;
		RootSystem.OpenSaveFileDialog = openSaveFileDialog;
		ParticleSystem.Initialize();

		var obj = new GameObject();
		obj.AddComponent<Player>();
		obj.transform.position = new Vector3(-200, 0);

		ProcCalculator.IsDraw = true;

		new GameObject("LogWindow").AddComponent<LogWindow>();

		DollObject.Regist("Player", typeof(Player));

		MapMgr.instance.changeStage("TestMap", "MainField", 0);
	}

	private List<string> openSaveFileDialog(string filter = "") {
		SaveFileDialog sfd = new SaveFileDialog();

		sfd.Filter = filter;

		sfd.ShowDialog();

		return new List<string>(sfd.FileNames);
	}
	private List<string> openLoadFileDialog(string filter = "") {
		OpenFileDialog ofd = new OpenFileDialog();

		ofd.Filter = filter;
		// Only the load dialog allows picking several files.
		ofd.Multiselect = true;

		ofd.ShowDialog();

		return new List<string>(ofd.FileNames);
	}
}

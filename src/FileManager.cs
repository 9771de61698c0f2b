/*
 * Manages the headset service's settings database for the boundary editor. LoadDB reads the
 * database through a temporary copy into SQLManager. The class also makes manual and automatic
 * timestamped backups, restores them, and exports or imports boundaries as plain text files of x|z
 * pairs, with nodes first and four play-area corners last. Every write goes through ApplyBoundary,
 * which takes an automatic backup first. When the OVRService Windows service is running,
 * ApplyBoundary stops it, writes, restarts it and blocks quitting meanwhile through the shared
 * allowQuit flag. Each write that completes is followed by LoadDB, so the editor reloads what was
 * saved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using UnityEngine;
using SFB;
using System;
using System.IO;
using Ookii.Dialogs;

public class FileManager : MonoBehaviour {
	private string backupsFolderPath;
	private string exportsFolderPath;

	private string oculusSettingsPath;

	private const string WINDOW_TITLE = "Guardian Boundary Editor";

	[DllImport("User32.dll")]
	static extern System.IntPtr GetActiveWindow();

	/// <summary>
	/// Cleared while the service is being restarted. OnApplicationQuit cancels any quit until the
	/// flag is set again, either by DelayedAllowQuit five seconds later or at once on error.
	/// </summary>
	bool allowQuit = true;

	private void Start() {
		// Both folders sit one level above the data folder and are created here if absent.
		backupsFolderPath = Application.dataPath + "/../Backups";
		exportsFolderPath = Application.dataPath + "/../Exports";

		Directory.CreateDirectory(backupsFolderPath);
		Directory.CreateDirectory(exportsFolderPath);

		// Full path of the settings database, which LoadDB reads and ApplyBoundary overwrites.
		oculusSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Oculus\\sessions\\_oaf\\data.sqlite";

		LoadDB();

		StartCoroutine(NodeMover.ZoomToFitNodes());
	}

	public void LoadDB() {
		if (!File.Exists(oculusSettingsPath)) {
            ShowDialogError("Oculus settings file cannot not be found!");
			return;
		}

		// The database is read from a temporary copy rather than opened in place. Overwrite is
		// needed because GetTempFileName has already created an empty file at that path.
		string tempFilePath = Path.GetTempFileName();

		try {
			File.Copy(oculusSettingsPath, tempFilePath, true);

			SQLManager.Instance.ReadDB(tempFilePath);
			SQLManager.Instance.LoadNodes();
		} catch (Exception) {
            ShowDialogError("Error trying to load Oculus settings.\n\nAre you running Guardian Boundary Editor as administrator?\n\nIs the Oculus client correctly installed?");
        }

		// Runs after success and after a caught error alike, so the temporary copy is removed
		// either way.
		File.Delete(tempFilePath);
	}

	public void CreateBackup() {
		string date = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
		// The suggested name carries the time as yyyy-MM-dd_HH.mm.ss. An empty path from the panel
		// means it was cancelled, and nothing is copied.
		string path = StandaloneFileBrowser.SaveFilePanel("Create Backup", backupsFolderPath, "Oculus_Settings_" + date, "bak");

		if (path != string.Empty) File.Copy(oculusSettingsPath, path, true);
	}

	public void AutoBackup() {
		string date = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
		// Written without asking. Two automatic backups in the same second share a name, and the
		// later one overwrites the earlier.
		string path = backupsFolderPath + "/AutoBackup_Oculus_Settings_" + date + ".bak";

		File.Copy(oculusSettingsPath, path, true);
	}

	public void RestoreBackup() {
		string[] path = StandaloneFileBrowser.OpenFilePanel("Restore Backup", backupsFolderPath, "bak", false);

		// Multiselect is off, so only the first path is used. An empty array means the panel was
		// cancelled.
		if (path.Length <= 0) return;

		if (ShowDialogYesCancel(Path.GetFileName(path[0]) + "\n\nDo you really want to overwrite your current Oculus settings with this backup?\n\nBackups made like this contain all previous setup settings, not only boundary position.")) {
			ApplyBoundary(path[0]);

			// ApplyBoundary catches its own errors, so after confirmation the undo history is
			// cleared whether or not the restore succeeded.
			UndoManager.ClearUndo();
		}
	}

	public void ExportNodes() {
		string date = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
		string path = StandaloneFileBrowser.SaveFilePanel("Save Boundary", exportsFolderPath, "boundary_" + date, "bnd");

        if (path == string.Empty) return;

        // Each line holds x|z with seven decimals, and height is not stored. Nodes come first,
        // then the play-area corners, and ImportNodes reads the last four lines as those corners.
        StringBuilder stringToWrite = new StringBuilder();

		foreach (Node n in NodeManager.Instance.nodes) {
			stringToWrite.Append(n.Position.x.ToString("f7"));
			stringToWrite.Append('|');
			stringToWrite.AppendLine(n.Position.z.ToString("f7"));
		}

		foreach (Vector3 n in PlayAreaManager.GetPlayAreaVectors(false)) {
			stringToWrite.Append(n.x.ToString("f7"));
			stringToWrite.Append('|');
			stringToWrite.AppendLine(n.z.ToString("f7"));
		}

		// Drops the trailing line break left by AppendLine.
		stringToWrite.Remove(stringToWrite.Length - Environment.NewLine.Length, Environment.NewLine.Length);

		File.WriteAllText(path, stringToWrite.ToString());
	}

	public void ImportNodes() {
		string[] path = StandaloneFileBrowser.OpenFilePanel("Load Boundary", exportsFolderPath, "bnd", false);

		if (path.Length <= 0) return;

		try {
			string[] lines = File.ReadAllLines(path[0]);

            if (lines.Length < 8) throw new Exception();

			Vector3[] nodePositions = new Vector3[lines.Length - 4];
			Vector3[] playAreaPositions = new Vector3[4];

			for (int l = 0; l < lines.Length; l++) {
				string[] vectorText = lines[l].Split('|');

                if (vectorText.Length != 2) throw new Exception();

				// Every point gets height 0.01, since the file holds only x and z.
				if (l < nodePositions.Length) nodePositions[l] = new Vector3(float.Parse(vectorText[0]), 0.01f, float.Parse(vectorText[1]));
				else playAreaPositions[l - nodePositions.Length] = new Vector3(float.Parse(vectorText[0]), 0.01f, float.Parse(vectorText[1]));
			}

			// The corners must form an axis-aligned rectangle: corners 0 and 2 share x, 1 and 3
			// share x, 0 and 1 share z, and 2 and 3 share z.
			if (playAreaPositions[0].x != playAreaPositions[2].x ||
				playAreaPositions[0].z != playAreaPositions[1].z ||
				playAreaPositions[1].x != playAreaPositions[3].x ||
				playAreaPositions[2].z != playAreaPositions[3].z) throw new Exception();

			// Any failure above, parse errors included, lands in the catch, so the scene changes
			// only after the whole file has been validated.
			NodeManager.CreateNodes(nodePositions, false, false);
			PlayAreaManager.SetCorners(playAreaPositions, false);

			UndoManager.ClearUndo();
		} catch (Exception) {
            ShowDialogError("Invalid boundary file!");
		}
	}

	/// <summary>
	/// With no path, the edited data is written through SQLManager after a confirmation. With a
	/// backup path, that file is copied over the database without a prompt here, because
	/// RestoreBackup asks beforehand.
	/// </summary>
	public void ApplyBoundary(string backupPath = "") {
		try {
			using ServiceController serviceController = new ServiceController("OVRService");

			// A stopped service lets the database be replaced directly, without a restart.
			if (serviceController.Status == ServiceControllerStatus.Stopped) {
				if (backupPath != string.Empty) {
					AutoBackup();

					File.Copy(backupPath, oculusSettingsPath, true);

					Thread.Sleep(300);

					LoadDB();

					StartCoroutine(ShowDialogMessageDelayed("Backup restored."));
				} else {
					if (ShowDialogYesCancel("Are you sure you want to apply this new boundary to your Oculus settings?")) {
						AutoBackup();
						SQLManager.Instance.WriteDB(oculusSettingsPath);

						Thread.Sleep(300);

						LoadDB();

						StartCoroutine(ShowDialogMessageDelayed("New boundary applied!"));
                    }
				}
			} else {
				// A restore skips this prompt because the condition short-circuits on a non-empty
				// path.
				if (backupPath != string.Empty || ShowDialogYesCancel("Are you sure you want to apply this new boundary to your Oculus settings?\n\nThe Oculus service needs to be restarted for this, it will take a few seconds.")) {
					AutoBackup();

					allowQuit = false;

					// Each wait gives up after 15 seconds by throwing, which reaches the outer
					// catch and re-enables quitting.
					serviceController.Stop();
					serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(15));

					Thread.Sleep(1000);

					// The service is started again even when the write fails.
					try {
						if (backupPath != string.Empty) File.Copy(backupPath, oculusSettingsPath, true);
						else SQLManager.Instance.WriteDB(oculusSettingsPath);
					} finally {
						Thread.Sleep(500);

						serviceController.Start();
						serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(15));
					}

					Thread.Sleep(500);

					LoadDB();

					// Quitting stays blocked for five more seconds while the service starts.
					StartCoroutine(DelayedAllowQuit(5));

					if (backupPath != string.Empty) StartCoroutine(ShowDialogMessageDelayed("Backup restored.\n\nOculus service is starting."));
                    else StartCoroutine(ShowDialogMessageDelayed("New boundary applied!\n\nOculus service is starting."));
                }
			}
		} catch (Exception) {
			allowQuit = true;

            ShowDialogError("Error trying to save Oculus settings.\n\nAre you running Guardian Boundary Editor as administrator?\n\nIs the Oculus client correctly installed?");
        }
	}

	private void ShowDialogError(string text) {
		TaskDialog taskDialog = new TaskDialog();

		taskDialog.WindowTitle = WINDOW_TITLE;
		taskDialog.MainInstruction = text;
		taskDialog.MainIcon = TaskDialogIcon.Error;
		taskDialog.AllowDialogCancellation = true;

		taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Ok));

		// Each dialog is parented to whichever window is active at that moment, found through
		// User32 GetActiveWindow.
		taskDialog.ShowDialog(new SFB.WindowWrapper(GetActiveWindow()));

		taskDialog.Dispose();
	}

	private bool ShowDialogYesCancel(string text) {
		TaskDialog taskDialog = new TaskDialog();

		taskDialog.WindowTitle = WINDOW_TITLE;
		taskDialog.MainInstruction = text;
		taskDialog.MainIcon = TaskDialogIcon.Warning;

		taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Yes));
		taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Cancel));

		TaskDialogButton dialogResult = taskDialog.ShowDialog(new SFB.WindowWrapper(GetActiveWindow()));

		taskDialog.Dispose();

		// Returns true only when Yes was chosen.
		return dialogResult.ButtonType == ButtonType.Yes;
	}

	private void ShowDialogMessage(string text) {
		TaskDialog taskDialog = new TaskDialog();

		taskDialog.WindowTitle = WINDOW_TITLE;
		taskDialog.MainInstruction = text;
		taskDialog.MainIcon = TaskDialogIcon.Information;
		taskDialog.AllowDialogCancellation = true;

		taskDialog.Buttons.Add(new TaskDialogButton(ButtonType.Ok));

		taskDialog.ShowDialog(new SFB.WindowWrapper(GetActiveWindow()));

		taskDialog.Dispose();
	}

	private IEnumerator ShowDialogMessageDelayed(string text) {
		// Running as a coroutine, the message appears only after ApplyBoundary has returned.
		yield return new WaitForSeconds(0.2f);

		ShowDialogMessage(text);
	}

	private void OnApplicationQuit() {
		// Only a quit request that arrives while allowQuit is false is cancelled.
		if (!allowQuit) Application.CancelQuit();
	}

	private IEnumerator DelayedAllowQuit(float seconds) {
		yield return new WaitForSeconds(seconds);

		allowQuit = true;
	}
}

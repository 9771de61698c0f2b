/*
 * Runs the built program under dotnet as a child process, writes a whole script to its standard
 * input, then checks its standard output, the files it leaves and, through the sqlite3 shell, the
 * database. Each test object has its own temporary folder, given to the program as XDG_DATA_HOME,
 * with the database built under it. Run can also start the service as stopped, so one script can
 * be tried both ways.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Each test runs the start, as the README does, on a settings database made from
/// stubs/settings.sql, and feeds its command loop a script. The tests run one after another: they
/// share the program's Backups and Exports folders.
/// </summary>
public class ProgramTests {
	/// <summary>
	/// What show prints for the database that settings.sql builds.
	/// </summary>
	const string SampleNodes = "nodes: (-2.00, 0.01, -2.00) (0.00, 0.01, -2.50) (2.00, 0.01, -2.00) (2.50, 0.01, 0.00) (2.00, 0.01, 2.00) (-2.00, 0.01, 2.00) (-2.50, 0.01, 0.00)";
	const string SampleCorners = "corners: (-1.50, 0.01, -1.00) (1.50, 0.01, -1.00) (-1.50, 0.01, 1.00) (1.50, 0.01, 1.00)";
	/// <summary>
	/// Five nodes, then four corners forming an axis-aligned rectangle in index order, as x|z
	/// lines.
	/// </summary>
	const string FiveNodes = "-3|-3\n0|-4\n3|-3\n3|3\n-3|3\n-1|-1\n1|-1\n-1|1\n1|1";

	/// <summary>
	/// Static and beside the program, so shared by every test; the constructor deletes it so each
	/// test counts automatic backups from zero.
	/// </summary>
	static readonly string Backups = AppContext.BaseDirectory + "Backups";
	readonly string folder = Directory.CreateTempSubdirectory().FullName + "/";
	string Database => folder + "\\Oculus\\sessions\\_oaf\\data.sqlite";

	public ProgramTests() {
		// xUnit makes a new object per test, so each test starts on a freshly built database.
		Sqlite3(Database, File.ReadAllText(AppContext.BaseDirectory + "settings.sql"));
		if (Directory.Exists(Backups)) Directory.Delete(Backups, true);
	}

	static string Exec(ProcessStartInfo info, string input) {
		info.RedirectStandardInput = info.RedirectStandardOutput = true;

		using (Process process = Process.Start(info)) {
			// Closing input makes the program's ReadLine return null, which ends its loop; output
			// is read to its end before waiting, so a full pipe cannot stall the child.
			process.StandardInput.Write(input);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	static string Sqlite3(string path, string sql) {
		return Exec(new ProcessStartInfo("sqlite3", new[] { path }), sql);
	}

	string Run(string script, string service = "Running") {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", new[] { AppContext.BaseDirectory + "BoundaryEditor.dll" });
		info.Environment["XDG_DATA_HOME"] = folder;
		// The service's status starts as Stopped only for that exact value, Running otherwise.
		info.Environment["OVRService"] = service;
		return Exec(info, script);
	}

	string WriteFile(string name, string text) {
		File.WriteAllText(folder + name, text);
		return folder + name;
	}

	static string[] Lines(string output, string start) {
		return output.Split('\n').Where(l => l.StartsWith(start)).ToArray();
	}

	// Load the boundary at start.
	[Fact]
	public void StartShowsTheDatabasesBoundaryWithTheCameraOverIt() {
		string output = Run("show\n");

		// x spans -2.5 to 2.5 and z -2.5 to 2, so the centre is (0, -0.25); half the height, 2.25,
		// beats half the width over the 16/9 aspect, about 1.41, and 2.25 * 1.1 = 2.475.
		Assert.Contains(SampleNodes + "\n" + SampleCorners + "\ncamera: (0.00, 10.00, -0.25), size 2.48", output);
	}

	[Fact]
	public void WithoutDatabaseTheErrorDialogShowsAndTheProgramRunsOn() {
		File.Delete(Database);

		string output = Run("show\n");

		Assert.Contains("[Error]", output);
		// With no database the node list stays empty.
		Assert.Contains("nodes: \n", output);
	}

	// Create a backup.
	[Fact]
	public void BackupCopiesTheDatabaseAndAnEmptyPathCancels() {
		// The second panel gets an empty line, which cancels.
		string output = Run("click Backup\n" + folder + "copy.bak\nclick Backup\n\n");

		Assert.Equal(File.ReadAllBytes(Database), File.ReadAllBytes(folder + "copy.bak"));
		// Only the two panels' prompts: the cancelled one copies nothing and raises nothing.
		Assert.Equal(2, output.Count(c => c == '\n'));
	}

	// Restore, and the cancelled quit: a restart blocks quitting for five seconds.
	[Theory]
	[InlineData("Running")]
	[InlineData("Stopped")]
	public void RestorePutsTheBackupInPlace(string service) {
		File.Copy(Database, folder + "old.bak");
		// Node 0's x of 9 shows whether the backup's boundary is loaded.
		Sqlite3(folder + "old.bak", "UPDATE nodes SET x = 9 WHERE id = 0;");

		// The drag before the restore leaves an undo state, which the restore clears.
		string output = Run("drag Corner1 800 440\nclick Restore\n" + folder + "old.bak\nYes\nwait 1\nkey LeftControl Z\nkey Escape\nshow\nwait 5\nkey Escape\nshow\n", service);

		Assert.Equal(File.ReadAllBytes(folder + "old.bak"), File.ReadAllBytes(Database));
		Assert.Single(Directory.GetFiles(Backups, "AutoBackup_*.bak"));
		Assert.Contains("Backup restored.", output);
		Assert.Equal(service == "Running", output.Contains("OVRService stopped\nOVRService started\n"));
		// Running: the restart blocks the first Escape, so the show after it prints node 0 at x 9,
		// then Escape after wait 5 quits before the last show. Stopped: the first Escape quits and
		// no show runs.
		Assert.Equal(service == "Running" ? new[] { "nodes: (9.00, 0.01, -2.00)" } : new string[0], Lines(output, "nodes:").Select(l => l.Substring(0, 26)));
		Assert.EndsWith("Quit.\n", output);
	}

	[Fact]
	public void FailedRestoreStartsTheServiceAgainAndLetsQuit() {
		string output = Run("click Restore\n" + folder + "gone.bak\nYes\nkey Escape\nshow\n");

		// Escape is not blocked after the failed restore, so the show never runs.
		Assert.Contains("OVRService stopped\nOVRService started\n[Error]", output);
		Assert.EndsWith("Quit.\n", output);
	}

	// Export the boundary, and import it again.
	[Fact]
	public void ExportWritesNodesThenCornersAndImportReadsThemBack() {
		string output = Run("click Export\n" + folder + "b.bnd\nclick Import\n" + folder + "b.bnd\nshow\n");

		// Seven decimals, x|z, nodes before corners, no newline at the end.
		Assert.Equal("-2.0000000|-2.0000000\n0.0000000|-2.5000000\n2.0000000|-2.0000000\n2.5000000|0.0000000\n2.0000000|2.0000000\n-2.0000000|2.0000000\n-2.5000000|0.0000000\n" +
			"-1.5000000|-1.0000000\n1.5000000|-1.0000000\n-1.5000000|1.0000000\n1.5000000|1.0000000", File.ReadAllText(folder + "b.bnd"));
		Assert.DoesNotContain("Invalid", output);
		Assert.Contains(SampleNodes + "\n" + SampleCorners, output);
	}

	/// <summary>
	/// Each breaks FiveNodes one way: a semicolon separator, only three node lines, or a last
	/// corner whose z differs from corner 2's.
	/// </summary>
	[Theory]
	[InlineData("-3|-3\n0|-4\n3;-3\n3|3\n-3|3\n-1|-1\n1|-1\n-1|1\n1|1")]
	[InlineData("0|-4\n3|-3\n3|3\n-1|-1\n1|-1\n-1|1\n1|1")]
	[InlineData("-3|-3\n0|-4\n3|-3\n3|3\n-3|3\n-1|-1\n1|-1\n-1|1\n1|2")]
	public void ImportOfABadFileChangesNothing(string text) {
		string output = Run("click Import\n" + WriteFile("bad.bnd", text) + "\nshow\n");

		Assert.Contains("Invalid boundary file!", output);
		Assert.Contains(SampleNodes + "\n" + SampleCorners, output);
	}

	// Apply the boundary.
	[Theory]
	[InlineData("Running")]
	[InlineData("Stopped")]
	public void ApplyWritesTheBoundaryShown(string service) {
		string output = Run("click Import\n" + WriteFile("five.bnd", FiveNodes) + "\nclick Apply\nYes\nwait 1\n", service);

		// sqlite3 prints columns joined by |; both tables are numbered from 0 and hold only the
		// imported boundary.
		Assert.Equal("0|-3.0|-3.0\n1|0.0|-4.0\n2|3.0|-3.0\n3|3.0|3.0\n4|-3.0|3.0\n0|-1.0|-1.0\n1|1.0|-1.0\n2|-1.0|1.0\n3|1.0|1.0\n", Sqlite3(Database, "SELECT * FROM nodes; SELECT * FROM play_area;"));
		Assert.Single(Directory.GetFiles(Backups, "AutoBackup_*.bak"));
		Assert.Contains("New boundary applied!", output);
		Assert.Equal(service == "Running", output.Contains("OVRService stopped\nOVRService started\n"));
	}

	[Fact]
	public void ApplyCancelledWritesNothing() {
		byte[] before = File.ReadAllBytes(Database);

		Run("click Import\n" + WriteFile("five.bnd", FiveNodes) + "\nclick Apply\nCancel\n");

		Assert.Equal(before, File.ReadAllBytes(Database));
		Assert.False(Directory.Exists(Backups) && Directory.GetFiles(Backups).Any());
	}

	// Undo and redo.
	[Fact]
	public void UndoAndRedoGoThroughTheCornerDrags() {
		// Corners after: start, each drag, three undos and a redo; the third undo has nothing left
		// and keeps the start.
		string[] corners = Lines(Run("show\ndrag Corner1 800 440\nshow\ndrag Corner2 500 300\nshow\n" +
			"key LeftControl Z\nshow\nkey LeftControl Z\nshow\nkey LeftControl Z\nshow\nkey LeftControl Y\nshow\n"), "corners:");

		Assert.Equal(3, corners.Distinct().Count());
		Assert.Equal(new[] { corners[1], corners[0], corners[0], corners[1] }, corners.Skip(3));
	}

	// Quit.
	[Fact]
	public void EscapeQuits() {
		string output = Run("key Escape\nshow\n");

		Assert.Equal("Quit.\n", output);
	}

	// Drag the play-area corners.
	[Fact]
	public void HoveredCornerIsHighlightedAndDraggedUnderTheMouse() {
		string output = Run("hover Corner1\nshow Corner1\nhover\nshow Corner1\ndrag Corner1 800 440\nshow Corner1\n");

		Assert.Equal(new[] { "  Renderer.sharedMaterial: Hovered", "  Renderer.sharedMaterial: Normal", "  Renderer.sharedMaterial: Normal" }, Lines(output, "  Renderer"));
		// As at start, 800 440 maps to x 1.10 and z 0.30; a dragged corner sits at y 0.01.
		Assert.Contains("Corner1 active, position (1.10, 0.01, 0.30)", output);
	}

	[Fact]
	public void DraggedCornersNeighboursFollowAndTheOppositeStays() {
		string output = Run("drag Corner2 500 300\nshow\n");

		// 500 300 maps to x -0.96 and z -0.66; corner 0 (2 ^ 2) takes the x, corner 3 (2 ^ 1) the
		// z, corner 1 stays.
		Assert.Contains("corners: (-0.96, 0.01, -1.00) (1.50, 0.01, -1.00) (-0.96, 0.01, -0.66) (1.50, 0.01, -0.66)", output);
	}

	// Tooltips.
	[Fact]
	public void TooltipAndHandCursorShowWhileOverAButton() {
		string output = Run("hover Export\nshow Tooltip\nshow\nhover Import\nshow Tooltip\nhover\nshow Tooltip\nshow\n");

		Assert.Equal(new[] { "Tooltip active", "Tooltip active", "Tooltip inactive" }, Lines(output, "Tooltip ").Select(l => l.Split(',')[0]));
		// Hidden, the tooltip keeps the last text it showed.
		Assert.Equal(new[] { "  Text.text: Save the boundary to a .bnd file.", "  Text.text: Load a boundary from a .bnd file.", "  Text.text: Load a boundary from a .bnd file." }, Lines(output, "  Text.text"));
		Assert.Equal(new[] { "cursor: Hand", "cursor: default" }, Lines(output, "cursor:"));
	}

	// Hand controllers and markers.
	[Fact]
	public void HandsFollowTheControllersAndMarkersComeAndGo() {
		string output = Run("move Anchor 0 0 5 0\nhand LTouch 1 2 3\nshow LeftHand\nhmd on\npress Three\nshow LeftHand\nshow RightHand\nshow Anchor\npress Two\nshow Anchor\n");

		// Idle before hmd on; after it the tracked left hand is Tracked and the untracked right
		// hand Occluded.
		Assert.Equal(new[] { "  SpriteRenderer.sprite: Idle", "  SpriteRenderer.sprite: Tracked", "  SpriteRenderer.sprite: Occluded" }, Lines(output, "  SpriteRenderer.sprite"));
		// The anchor sits at z 5, so the controller at (1, 2, 3) shows at x 1, z 8, with y 0.
		Assert.Contains("LeftHand active, position (1.00, 0.00, 8.00)", output);
		// Three leaves one marker at the left hand; after Two the listing holds none.
		Assert.Equal(new[] { "  child Marker(Clone), position (1.00, 0.00, 8.00)" }, Lines(output, "  child Marker"));
	}

	// The view follows the head.
	[Fact]
	public void ViewTakesTheHeadsPositionAndEasesTowardItsRotation() {
		string output = Run("move Head 1 2 3 90\nshow View\nwait 1\nshow View\n");

		// The position is taken at once; the rotation toward yaw 90, (0, 0.707, 0, 0.707), is just
		// begun after one frame and still short after a second more.
		Assert.Equal(new[] { "View active, position (1.00, 2.00, 3.00), rotation (0.000, 0.014, 0.000, 1.000)", "View active, position (1.00, 2.00, 3.00), rotation (0.000, 0.488, 0.000, 0.873)" }, Lines(output, "View"));
	}

	// Open a text file.
	[Fact]
	public void OpenFileShowsTheFilesTextAndCancelLeavesIt() {
		string output = Run("click OpenFile\n" + WriteFile("a.txt", "hello") + "\nclick OpenFile\n\nshow Output\n");

		// The empty line cancels the second panel and the text stays.
		Assert.Contains("  Text.text: hello\n", output);
	}
}

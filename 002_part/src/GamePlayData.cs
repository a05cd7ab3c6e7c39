/// <summary>
/// What the menus chose, carried from scene to scene: the location, the course and how it is played,
/// and the horse.
/// </summary>
public static class GamePlayData
{
	public static bool IsCourseSelection;

	public static bool IsEditor;

	/// <summary>
	/// A test ride started from the editor: no countdown, no overtime, no stats.
	/// </summary>
	public static bool IsEditorTesting;

	public static bool IsUserCourse;

	public static string SelectedLocationName;

	public static string SelectedLocationSceneName;

	public static string SelectedCourseFilePath;

	public static string SavedUserFileName;

	public static string SelectedHorseName;

	public static HorseCustomization.HorseMaterial[] horseMaterials;

	/// <summary>
	/// The chosen course's place in the course list.
	/// </summary>
	public static int CourseIndex;
}

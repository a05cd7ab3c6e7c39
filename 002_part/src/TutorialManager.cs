/// <summary>
/// Shows one tutorial step at a time.
/// </summary>
public static class TutorialManager
{
	static TutorialStep currentStep;

	/// <summary>
	/// Shows the step in place of the current one, unless it is missing, completed, disabled or
	/// tutorials are off; a refused step leaves the current one on screen. Returns whether the step
	/// is shown.
	/// </summary>
	public static bool SetTutorial(TutorialStep step)
	{
		if (step == null || step.IsCompleted || !step.isEnabled || !Settings.TutorialsEnabled)
		{
			return false;
		}

		if (currentStep != step)
		{
			CloseTutorial();
			currentStep = step;
		}
		step.gameObject.SetActive(true);
		return true;
	}

	public static void CloseTutorial()
	{
		if (currentStep != null)
		{
			currentStep.gameObject.SetActive(false);
		}
		currentStep = null;
	}
}

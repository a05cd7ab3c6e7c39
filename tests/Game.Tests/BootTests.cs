/*
 * Checks that adding a QualitySetter picks the quality level from system memory and screen size.
 * It then loads the scene registered at build index 1 exactly once, after more than 0.45 s and by
 * 0.65 s of run time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : EngineTest
{
	[Theory]
	[InlineData(300, 1920, 1080, "low")]
	[InlineData(512, 1920, 1080, "medium")]
	[InlineData(2048, 1280, 720, "high")]
	[InlineData(2048, 1024, 768, "medium")]
	public void QualitySetterPicksTheLevelFromTheDeviceAndLoadsSceneOneOnceTheTestResourceLoads(int memory, int width, int height, string level)
	{
		QualitySettings.SetNames("low", "medium", "high");
		SystemInfo.systemMemorySize = memory;
		Screen.SetResolution(width, height, true);
		int loads = 0;
		SceneManager.RegisterScene("SelectionScreen", 1, () => loads++);

		new GameObject("QualitySetter").AddComponent<QualitySetter>();

		Assert.Equal(level, QualitySettings.names[QualitySettings.GetQualityLevel()]);
		Assert.True(Resources.Load("test") != null);
		// The two Run steps bracket the load: nothing is loaded after 0.45 s, and one load has
		// happened 0.2 s later.
		Run(0.45f);
		Assert.Equal(0, loads);
		Run(0.2f);
		Assert.Equal(1, loads);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
	}
}

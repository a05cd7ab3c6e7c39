/*
 * Tutorial hooks on the spawn's list entry: any selection change completes spawnTutorial, and
 * placing the asset switches to onAfterSpawnTutorial.
 */
using UnityEngine;

public class SpawnUIEditorObject : UiEditorObject
{
    public TutorialStep spawnTutorial;
    public TutorialStep onAfterSpawnTutorial;
    public override void SetSelected(bool value)
    {
        base.SetSelected(value);
        spawnTutorial.SetCompleted();
    }

    public override void OnAssetPlaced()
    {
        base.OnAssetPlaced();
        TutorialManager.SetTutorial(onAfterSpawnTutorial);
    }
}

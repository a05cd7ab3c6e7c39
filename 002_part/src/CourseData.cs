/*
 * Loads and saves a course as a binary file. The file holds an int asset count and an int
 * completion time target, then per asset a name string, three position floats and three Euler
 * angle floats, then a trailing int for the last ordered obstacle. User courses are read from a
 * file path, built-in ones through Resources as a TextAsset. Loading fills CourseAssets from the
 * file, while Save builds CourseAssets from the scene, checks it, then writes. The stream field is
 * opened by a load or save and is closed and cleared at its end.
 */
using UnityEngine;
using System.IO;

public class CourseData
{
  private Stream dataStream;

  /// <summary>
  /// The difficulty code is the text between the first and second underscore of the file name:
  /// "course_H_01" gives start 7, end 8 and "H". With no underscore, IndexOf gives -1, so start is
  /// 0, end becomes the length and the whole name is used.
  /// </summary>
  public CourseData(string filePath)
  {
    // -1 marks no time target; EditorMain treats any value above -1 as timed.
    this.CompletionTimeTarget = -1;
    this.FilePath = filePath;
    this.FileName = Path.GetFileNameWithoutExtension(filePath);

    int startIndex = this.FileName.IndexOf('_') + 1;
    int endIndex = this.FileName.IndexOf('_', startIndex);

    if (endIndex < 0) endIndex = this.FileName.Length;

    this.DifficultyCode = this.FileName.Substring(startIndex, endIndex - startIndex);
  }

  public string FilePath { get; private set; }
  public string FileName { get; private set; }
  public string DifficultyCode { get; private set; }

  public ObstacleData[] CourseAssets { get; private set; }

  public int CompletionTimeTarget { get; private set; }
  public int LastOrderedObstacleIndex { get; private set; }

  /// <summary>
  /// Reads only the leading count and parses nothing else. For built-in courses filePath is a
  /// Resources path, so no File.Exists check applies, and a missing asset leaves the stream null
  /// and returns false.
  /// </summary>
  public static bool TryGetAssetCount(string filePath, bool isUser, out int assetCount)
  {
    assetCount = 0;
    Stream dataStream = null;

    if (isUser && !File.Exists(filePath))
      return false;

    if (isUser)
    {
      try
      {
        dataStream = new FileStream(filePath, FileMode.Open);
      }
      catch (System.Exception ex)
      {
        Debug.LogError(ex);
        return false;
      }
    }
    else
    {
      TextAsset fileAsset = Resources.Load<TextAsset>(filePath);

      if (fileAsset != null)
        dataStream = new MemoryStream(fileAsset.bytes);
    }

    if (dataStream == null)
      return false;

    // Closing the reader closes the stream too.
    BinaryReader br = new BinaryReader(dataStream);

    try
    {
      // A file shorter than four bytes throws here; the error is logged and false is returned with
      // assetCount 0.
      assetCount = br.ReadInt32();
    }
    catch (System.Exception ex)
    {
      Debug.LogError(ex);
      return false;
    }
    finally
    {
      br.Close();
    }

    return true;
  }

  /// <summary>
  /// GamePlayData.IsUserCourse picks between the file and Resources. If a read fails partway,
  /// CourseAssets keeps the entries read so far with the rest null, and the result is false.
  /// </summary>
  public bool LoadRawData()
  {
    if (dataStream == null)
    {
      if (GamePlayData.IsUserCourse)
      {
        try
        {
          dataStream = new FileStream(this.FilePath, FileMode.Open);
        }
        catch (System.Exception ex)
        {
          Debug.LogError(ex);
          return false;
        }
      }
      else
      {
        TextAsset fileAsset = Resources.Load<TextAsset>(this.FilePath);

        if (fileAsset != null)
          dataStream = new MemoryStream(fileAsset.bytes);
      }
    }

    bool finalResult = false;

    if (dataStream != null)
    {
      BinaryReader br = new BinaryReader(dataStream);

      try
      {
        int assetCount = br.ReadInt32();
        this.CompletionTimeTarget = br.ReadInt32();

        this.CourseAssets = new ObstacleData[assetCount];

        for (int i = 0; i < assetCount; ++i)
        {
          string objAssetName = br.ReadString();

          float posX = br.ReadSingle();
          float posY = br.ReadSingle();
          float posZ = br.ReadSingle();

          float rotX = br.ReadSingle();
          float rotY = br.ReadSingle();
          float rotZ = br.ReadSingle();

          this.CourseAssets[i] = new ObstacleData(objAssetName, new Vector3(posX, posY, posZ), new Vector3(rotX, rotY, rotZ));
        }

        finalResult = true;
      }
      catch (System.Exception ex)
      {
        Debug.LogError(ex);
        finalResult = false;
      }

      try
      {
        // Read in its own try so files without the trailing int still load, with -1 put in its
        // place.
        this.LastOrderedObstacleIndex = br.ReadInt32();
      }
      catch
      {
        this.LastOrderedObstacleIndex = -1;
      }

      br.Close();

      dataStream.Close();
      dataStream = null;
    }

    return finalResult;
  }

  public enum SaveResult
  {
    SUCCESS,
    OBSTACLEERRORS,
    PLAYERSPAWNMISSING,
    FILEERROR
  }

  /// <summary>
  /// The time target, last ordered index and CourseAssets are set before validation, so they hold
  /// the new values even when an error result comes back. Saving fails on any obstacle whose
  /// overlap sensor counts an overlap, then on a missing PlayerSpawn, before the file is touched.
  /// </summary>
  public SaveResult Save(GameObject obstacleRoot, int timeToCompleteCourse = -1, int lastOrderedObstacle = -1)
  {
    this.CompletionTimeTarget = timeToCompleteCourse;

    this.LastOrderedObstacleIndex = lastOrderedObstacle;

    // First get and check all obstacles
    SceneEditorObject[] sceneObjects = obstacleRoot.GetComponentsInChildren<SceneEditorObject>();
    bool playerSpawnExists = false;

    this.CourseAssets = new ObstacleData[sceneObjects.Length];

    for (int i = 0; i < sceneObjects.Length; ++i)
    {
      SceneEditorObject obstacle = sceneObjects[i];
      this.CourseAssets[i] = new ObstacleData(obstacle.MyAsset.name, obstacle.transform.localPosition, obstacle.transform.localEulerAngles);
    }

    for (int i = 0; i < sceneObjects.Length; ++i)
    {
      SceneEditorObject obstacle = sceneObjects[i];

      if (obstacle.overlapSensor.OverlapCount > 0)
        return CourseData.SaveResult.OBSTACLEERRORS;

      if (obstacle.MyAsset is PlayerSpawn)
        playerSpawnExists = true;
    }

    if (!playerSpawnExists)
      return CourseData.SaveResult.PLAYERSPAWNMISSING;

    // Start Writing to Disk
    BinaryWriter bw = null;

    if (File.Exists(this.FilePath))
      File.Delete(this.FilePath);

    try
    {
      dataStream = new FileStream(this.FilePath, FileMode.Create);
      bw = new BinaryWriter(dataStream);
    }
    catch (System.Exception ex)
    {
      Debug.LogError(ex);
      return CourseData.SaveResult.FILEERROR;
    }

    // The written list comes from the EditorObjectAsset components, not from the SceneEditorObject
    // list above, and its length is the count written to the file.
    EditorObjectAsset[] assets = obstacleRoot.GetComponentsInChildren<EditorObjectAsset>();

    bw.Write(assets.Length);
    bw.Write(timeToCompleteCourse);

    for (int i = 0; i < assets.Length; ++i)
    {
      EditorObjectAsset asset = assets[i];

      // In the editor the pose comes from the enclosing EditorObject, so the saved values are
      // relative to that object's parent.
      Transform localTransform = GamePlayData.IsEditor ? asset.GetComponentInParent<EditorObject>().transform : asset.transform;

      bw.Write(asset.name);

      bw.Write(localTransform.localPosition.x);
      bw.Write(localTransform.localPosition.y);
      bw.Write(localTransform.localPosition.z);

      bw.Write(localTransform.localEulerAngles.x);
      bw.Write(localTransform.localEulerAngles.y);
      bw.Write(localTransform.localEulerAngles.z);
    }

    bw.Write(lastOrderedObstacle);

    bw.Flush();
    bw.Close();

    // Set back to null, as after loading, so a later LoadRawData opens the file again.
    dataStream.Close();
    dataStream = null;

    return CourseData.SaveResult.SUCCESS;
  }


}

/*
 * Ties a scene object to a saved bool and int, keyed by saveId together with the active scene's
 * name, so the same id can be used in different scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GBC;

public class ObjectSaveState : ManagedBehaviour
{
    [SerializeField]
    private int saveId;

    [SerializeField]
    private bool initialValue;

    [SerializeField]
    private int initialIntValue;

    public int SaveId => saveId;

    /// <summary>
    /// Reading creates the record on first use with the inspector defaults and adds it to the save
    /// list. Later reads return that same entry, and the initial values apply only when no match
    /// exists yet.
    /// </summary>
    public SaveData.ObjectStateData State
    {
        get
        {
            string sceneName = SceneManager.GetActiveScene().name;
            SaveData.ObjectStateData objectStateData = SaveData.Data.objectStates.Find((SaveData.ObjectStateData x) => x.id == saveId && x.sceneName == sceneName);
            if (objectStateData == null)
            {
                objectStateData = new SaveData.ObjectStateData(saveId, sceneName);
                objectStateData.boolVal = initialValue;
                objectStateData.intVal = initialIntValue;
                SaveData.Data.objectStates.Add(objectStateData);
            }
            return objectStateData;
        }
    }
}

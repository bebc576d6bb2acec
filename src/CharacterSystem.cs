/*
 * Loads a collection scene additively and indexes its root objects and their direct children by
 * name. It then hands the children map and the chosen character to a caller's callback. The chosen
 * collection and character are saved in PlayerPrefs. When none is saved, or the saved scene cannot
 * be loaded, the first build scene in a folder ending in "Collections" is used, along with the
 * first child of its "_Characters" root. Start must run before GetSelectedCharacter, because it
 * reads the saved names.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterSystem : MonoBehaviour
{
    private string selCollName;
    private string selCharName;
    /// <summary>
    /// Caller's handler, invoked once per successful load with the elements map and the current
    /// character.
    /// </summary>
    private System.Action<Dictionary<string, GameObject>, GameObject> LoadCharacterCallback = null;

    /// <summary>
    /// Direct children of every root object, keyed by name.
    /// </summary>
    private Dictionary<string, GameObject> elementsDic;
    /// <summary>
    /// Root objects of the collection scene, keyed by name.
    /// </summary>
    private Dictionary<string, GameObject> characterDic;
    // Use this for initialization
    void Start()
    {
        // With nothing saved the names are null, which GetSelectedCharacter treats as no
        // collection.
        selCollName = PlayerPrefs.GetString("SelectedCollection", null);
        selCharName = PlayerPrefs.GetString("SelectedCharacter", null);
    }

    /// <summary>
    /// The callback runs in a later frame, after the additive scene has loaded, not during this
    /// call.
    /// </summary>
    public void GetSelectedCharacter(System.Action<Dictionary<string, GameObject>, GameObject> LoadCharacter)
    {
        this.LoadCharacterCallback = LoadCharacter;

        if (!string.IsNullOrEmpty(selCollName))
        {
            StartCoroutine(LoadCollection());
        }
        else
        {
            //get defaul scene
            LoadDefaultScene();
            StartCoroutine(LoadCollection());
        }
    }

    private IEnumerator LoadCollection()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(selCollName, LoadSceneMode.Additive);

        //catch Load scene error
        if (asyncLoad == null)
        {
            LoadDefaultScene();
            selCharName = null;
            asyncLoad = SceneManager.LoadSceneAsync(selCollName, LoadSceneMode.Additive);
        }

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        //////////////////////////////////GET ELEMENTS
        LoadCharacter();
    }

    /// <summary>
    /// Scans build scenes in index order and takes the first whose directory ends with
    /// "Collections": "Assets/Scenes/Collections/Animals.unity" gives "Animals". If none matches,
    /// selCollName is unchanged.
    /// </summary>
    private void LoadDefaultScene()
    {
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string dir = Path.GetDirectoryName(scenePath);
            if (dir.EndsWith("Collections"))
            {
                selCollName = Path.GetFileNameWithoutExtension(scenePath);
                break;
            }
        }
    }

    private void LoadElements() { }

    /// <summary>
    /// Dictionary.Add throws on duplicate names, so root names and child names must each be unique
    /// within the collection scene.
    /// </summary>
    private void LoadCharacter()
    {
        GameObject curCharacter = null;
        
        elementsDic = new Dictionary<string, GameObject>();
        characterDic = new Dictionary<string, GameObject>();
        
        var collection = SceneManager.GetSceneByName(selCollName);

        GameObject[] rootGameObjects = collection.GetRootGameObjects();
        for (int i = 0; i < rootGameObjects.Length; i++)
        {
            characterDic.Add(rootGameObjects[i].transform.gameObject.name, rootGameObjects[i].transform.gameObject);

            foreach (Transform elem in rootGameObjects[i].transform)
            {
                elementsDic.Add(elem.gameObject.name, elem.gameObject);
            }
        }

        if (!string.IsNullOrEmpty(selCharName))
        {
            // A saved name that is not among the children leaves curCharacter null, and null is
            // what the callback receives.
            if (elementsDic.ContainsKey(selCharName))
                curCharacter = elementsDic[selCharName];
        }
        else // Load this character
        {
            // Requires a root object named "_Characters" with at least one child; otherwise the
            // lookup or GetChild throws.
            GameObject characters = characterDic["_Characters"];
            curCharacter = characters.transform.GetChild(0).gameObject;
        }

        this.LoadCharacterCallback(elementsDic, curCharacter);
    }

    private IEnumerator UnLoadCollection()
    {
        AsyncOperation asyncLoad = SceneManager.UnloadSceneAsync(selCollName);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Only stores the choice in memory and PlayerPrefs; nothing is loaded until
    /// GetSelectedCharacter is next called.
    /// </summary>
    public void SetSelectedCharacter(string selCollName, string selCharName)
    {
        this.selCollName = selCollName;
        this.selCharName = selCharName;

        PlayerPrefs.SetString("SelectedCollection", selCollName);
        PlayerPrefs.SetString("SelectedCharacter", selCharName);
    }

    public string GetSelectedCollectionName()
    {
        return selCollName;
    }

    public string GetSelectedCharacterName()
    {
        return selCharName;
    }
}

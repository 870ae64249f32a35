using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives in the main scene and across every load. LoadScene covers the change with the preloader:
/// the in animation ends (onEndInAnimation) before the old scene is unloaded, and the out
/// animation uncovers the new one. Without the in animation the scene changes at once; without the
/// out animation the cover is removed at once.
/// </summary>
public class SceneController : MonoBehaviour
{
    public static SceneController Instance { get; private set; }

    [SerializeField]
    private UiPreloader preloader;

    public UiPreloader Preloader
    {
        get { return preloader; }
    }

    public string CurrScenePath { get; set; }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public int LoadedSceneCount()
    {
        return SceneManager.sceneCount;
    }

    public string GetScenePath(int index)
    {
        return SceneManager.GetSceneAt(index).path;
    }

    public void LoadScene(string path, bool inAnimation = true, bool outAnimation = true)
    {
        StartCoroutine(LoadSceneProcess(path, inAnimation, outAnimation));
    }

    private IEnumerator LoadSceneProcess(string path, bool inAnimation, bool outAnimation)
    {
        if (inAnimation)
        {
            preloader.InAnimation();

            while (preloader.IsAnimation())
            {
                yield return null;
            }
        }

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(path);

        while (!asyncOperation.isDone)
        {
            yield return null;
        }

        CurrScenePath = path;

        if (inAnimation)
        {
            if (outAnimation)
            {
                preloader.OutAnimation();
            }
            else
            {
                preloader.gameObject.SetActive(false);
            }
        }
    }
}

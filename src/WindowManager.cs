using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the windows of the scene as its children and the turn of the open ones, the last shown on
/// top.
/// </summary>
public class WindowManager : MonoBehaviour
{
    public static WindowManager Instance { get; private set; }

    private Window[] windows;
    private List<Window> turn = new List<Window>();

    private void Awake()
    {
        Instance = this;
        // Passing true includes inactive children, so hidden windows are found too.
        windows = GetComponentsInChildren<Window>(true);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public T GetWindow<T>() where T : Window
    {
        for (int i = 0; i < windows.Length; i++)
        {
            if (windows[i] is T)
            {
                return (T)windows[i];
            }
        }

        Debug.LogError("Window not found: " + typeof(T).Name);
        return null;
    }

    public void AddTurn(Window window)
    {
        // Removing first keeps each window in the list once and moves a reopened one to the top.
        turn.Remove(window);
        turn.Add(window);
    }

    public void RemoveTurn(Window window)
    {
        turn.Remove(window);
    }

    public void HideAllWindows()
    {
        // Going from the top down keeps the index valid if each Hide removes its own window.
        for (int i = turn.Count - 1; i >= 0; i--)
        {
            turn[i].Hide(false);
        }
    }

    public int TurnCount()
    {
        return turn.Count;
    }

    public Window CurrentWindow()
    {
        return turn.Count > 0 ? turn[turn.Count - 1] : null;
    }
}

using UnityEngine;

/// <summary>
/// Keeps the page of the menu that is showing.
/// </summary>
public class UIManager : MonoBehaviour
{
    public enum MenuType { InGame, GameOver }

    public static UIManager Inst;

    MenuType _activePage;

    void Awake()
    {
        Inst = this;
    }

    public MenuType ActivePage()
    {
        return _activePage;
    }

    public void ShowPage(MenuType page)
    {
        _activePage = page;
    }
}

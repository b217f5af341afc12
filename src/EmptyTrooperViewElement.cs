/*
 * Stores a username and, when pressed, pushes an EmptyTrooperViewPopup set up with that name.
 */
using UnityEngine;

public class EmptyTrooperViewElement : ViewElement
{
    private string username;

    public void Configure(string name)
    {
        username = name;
    }

    public override void OnPressAction()
    {
        ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>().SetUp(username);
    }
}

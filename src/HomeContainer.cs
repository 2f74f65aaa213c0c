/*
 * Switches the home screen's panels between normal play and edit mode. The point display is shown
 * only when both the caller asks for it and the user has unlocked it, and it is checked again
 * after each level-up. Level events are subscribed in Start and unsubscribed in OnDestroy.
 */
using Melvator.Farm;
using Melvator.GameEvent;
using UnityEngine;

public class HomeContainer : MonoBehaviour
{
    public GameObject UserResourceUI;
    public GameObject EventContainer;
    public GameObject BtnShop;
    public GameObject BtnDeco;
    public GameObject BtnEdit;
    public GameObject QuestList;
    public GameObject MelvatorPoint;

    private bool inEditMode;

    void Start()
    {
        GameEvent.Level += OnLevel;

        SetActiveMelvatorPoint(true);
    }

    void OnDestroy()
    {
        GameEvent.Level -= OnLevel;
    }

    /// <summary>
    /// In edit mode the resource, event and quest panels, the point display and the edit button are
    /// hidden and the deco button is shown; the shop button is shown in both modes.
    /// </summary>
    public void SetEditMode(bool isEditMode)
    {
        inEditMode = isEditMode;

        if (UserResourceUI != null)
            UserResourceUI.SetActive(!isEditMode);

        if (EventContainer != null)
            EventContainer.SetActive(!isEditMode);

        if (QuestList != null)
            QuestList.SetActive(!isEditMode);

        SetActiveMelvatorPoint(!isEditMode);

        if (BtnShop != null)
            BtnShop.SetActive(true);

        if (BtnDeco != null)
            BtnDeco.SetActive(isEditMode);

        if (BtnEdit != null)
            BtnEdit.SetActive(!isEditMode);
    }

    public void OnEditModeShopOpen(bool visible)
    {
        UserResourceUI.SetActive(visible);
        SetActiveMelvatorPoint(visible);
    }

    private void SetActiveMelvatorPoint(bool active)
    {
        if (MelvatorPoint != null)
            MelvatorPoint.SetActive(active && User.Instance.IsDisplayMelvatorPointUnlocked);
    }

    /// <summary>
    /// Only a positive LevelUp triggers a recheck, since a new level may unlock the point display.
    /// </summary>
    private void OnLevel(object sender, LevelEventArgs e)
    {
        if (e.LevelUp > 0)
            SetActiveMelvatorPoint(!inEditMode);
    }
}

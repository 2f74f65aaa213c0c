/*
 * A material-info popup with two shortcuts. One pans the camera to a crop field, preferring a
 * field whose crop is finished. The other opens the friends list on the follow tab. Start disables
 * both buttons while visiting or editing the farm, and each handler also returns early while
 * visiting.
 */
using System.Linq;
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;

public class ExtendMaterialInfoUI : Melvator.UI.UIBase
{
    public UIButton FieldBtn;
    public UILabel FieldBtnLabel;
    public UIButton HappySecondBtn;
    public UILabel HappySecondBtnLabel;

    public void Close()
    {
        Melvator.UI.UIManager.Instance.Close(this);
    }

    void Start()
    {
        //친구 밭 혹은 밭 편집 모드일 때는 이동 불가능하도록
        if (User.Instance.IsVisiting || Farm.Instance.EditModeMgr.IsOnEditMode())
        {
            // Each button is optional, so it is only disabled when both the button and its label
            // are assigned.
            if (FieldBtn != null && FieldBtnLabel != null)
            {
                FieldBtn.isEnabled = false;
                FieldBtnLabel.effectColor = ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (HappySecondBtn != null && HappySecondBtnLabel != null)
            {
                HappySecondBtn.isEnabled = false;
                HappySecondBtnLabel.effectColor = ConstButtonColor.labelOutlineDisabledYellow;
            }
        }
    }

    public void MoveField()
    {
        if (User.Instance.IsVisiting)
            return;

		// Collects every field facility on the terrain and does nothing if there are none.
		var facilities = Farm.Instance.Terrain.Facilities
			.Select(pair => pair.Value)
			.Where(x => x.DataId == Melvator.Define.FieldId);
		if(facilities == null || !facilities.Any())
			return;

        // Every field is expected to carry a Field component. If no field is ready for harvest,
        // the first one found is used.
        var facility = facilities.Where(x => x.GetComponent<Field>().CropLevel == GrowStep.Finish).FirstOrDefault();
        if(facility == null)
            facility = facilities.First();

        Close();
        MainCamera.Instance.MoveTo(facility.transform.position, 1.6f);
    }

    public void HappySecond()
    {
        if (User.Instance.IsVisiting)
            return;

        // The popup closes before the friends window opens.
        Close();

        var ui = Melvator.UI.UIManager.Instance.Open<FriendsUI>();
        if (ui != null)
            ui.SelectTab(FriendsUITab.Follow);
    }

}

/*
 * Shows a floating indicator above a fruit tree for a help request the user has received. Create
 * instantiates the prefab under the UI root, targets the tree and calls Init, which finds the
 * request whose HelpParamValue equals objectId and fills in the sender's profile and name. Only
 * after Init succeeds is the indicator registered in StaticObjects' dictionary under that id.
 * OnDestroy removes the entry again, and Clear destroys every registered indicator. Tapping it
 * while the help icon shows starts the tree's revival.
 */
using System.Collections.Generic;

using Melvator.Farm;
using Melvator.Struct;
using Melvator.Util;

using UnityEngine;

namespace Melvator.UI.Screen
{
    public class HelpRequestIndicator : FacilityIndicator
    {
        public GameObject ProfileObject;
        
        public UISprite IconHelp;
        public UISprite IconLetter;

        public UILabel LabelName;

        private FruitTree fruitTree;
        private string objectId;
        /// <summary>
        /// Set on the first tap so later taps do nothing; the revival callback may set it back.
        /// </summary>
        private bool isTouched;

        private UserHelpRequestInfo helpInfo;


        public static HelpRequestIndicator Create(FruitTree tree, string objectId)
        {
            UIRoot root = StaticObjects.UIRoot;
            if (null == root)
            {
                return null;
            }

            GameObject res = Assets.Load<GameObject>("UI/Prefab/UI/HelpRequestIndicator.prefab");
            if (null == res)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(root.gameObject, res);
            HelpRequestIndicator indicator = go.GetComponent<HelpRequestIndicator>();
            indicator.Target = tree.gameObject;
            indicator.PositionOffset.y = 0.8f;

            // Without a matching request the new object is destroyed; objectId is still unset
            // then, so its OnDestroy leaves the dictionary alone.
            if (false == indicator.Init(tree, objectId))
            {
                Destroy(go);
                return null;
            }

            Dictionary<string, HelpRequestIndicator> list = StaticObjects.Instance.HelpRequestIndicatorList;
            if (!list.ContainsKey(objectId))
            {
                list.Add(objectId, indicator);
            }
            else
            {
                list[objectId] = indicator;
            }

            return indicator;
        }

        public static void Clear()
        {
            if (null == StaticObjects.Instance.HelpRequestIndicatorList)
            {
                StaticObjects.Instance.HelpRequestIndicatorList = new Dictionary<string, HelpRequestIndicator>();

                return;
            }

            Dictionary<string, HelpRequestIndicator> list = StaticObjects.Instance.HelpRequestIndicatorList;
            // Object.Destroy is deferred to the end of the frame, so each OnDestroy removal runs
            // after this loop and after list.Clear.
            foreach (KeyValuePair<string, HelpRequestIndicator> kv in list)
            {
                if (null == kv.Value)
                {
                    continue;
                }

                if (null == kv.Value.gameObject)
                {
                    continue;
                }

                Destroy(kv.Value.gameObject);
            }

            list.Clear();
        }

        public void OnDestroy()
        {
            if (string.IsNullOrEmpty(objectId))
            {
                return;
            }

            Dictionary<string, HelpRequestIndicator> list = StaticObjects.Instance.HelpRequestIndicatorList;
            if (null != list)
            {
                list.Remove(objectId);
            }
        }

        public bool Init(FruitTree tree, string objectId)
        {
            List<UserHelpRequestInfo> infoList = User.Instance.ReceivedHelpRequests;
            // Find returns the first matching request or null; a request without a UserId counts
            // as missing.
            helpInfo = infoList.Find(x => x.HelpParamValue == objectId);
            if (null == helpInfo || string.IsNullOrEmpty(helpInfo.UserId))
            {
                return false;
            }

            UIHelper.ChangeFont(this.gameObject);

            isTouched = false;
            fruitTree = tree;
            this.objectId = objectId;

            // The help icon shows only once the tree has reached its maximum level, and OnClick
            // acts only while it shows.
            IconHelp.gameObject.SetActive(tree.Model.Level >= tree.Model.GetFruitTreeMaxLevel());

            Profile.SetProfile(this, ProfileObject, helpInfo.UserProfileUrl, helpInfo.UserId, helpInfo.IsProvideUserInfo);
            LabelName.text = helpInfo.UserName ?? string.Empty;

            return true;
        }

        public void SetTarget(FruitTree tree)
        {
            Target = tree.gameObject;
            fruitTree = tree;
        }

        public void OnClick()
        {
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return;
            }

            if (isTouched)
            {
                return;
            }

            // isTouched is set before the icon check, so without the icon every later tap is
            // ignored too.
            isTouched = true;
            if (IconHelp.gameObject.activeSelf)
            {
                Destroy(base.gameObject, 3f);
                // The indicator removes itself three seconds later; the revival coroutine may
                // write a value back into isTouched, letting a tap be retried.
                StartCoroutine(fruitTree.ReviveHelpedTree(value =>
                {
                    isTouched = value;
                }));
            }
        }

    }
}

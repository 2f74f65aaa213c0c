/*
 * A test panel that browses decoration icons found on disk. Pressing a category button disables
 * that button and enables the others. It then searches under Application.dataPath for directories
 * named icon_deco_ plus the button's label and collects the PNG file names inside them. The grid
 * is rebuilt with one 108-unit icon and a black file-name label for each file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Data;
using Melvator.Action;

using Melvator.Social;



namespace Melvator.UI.small
{
	public class TestIconUI : UIBase
	{
        public GameObject DecoGrid;
        public UITexture slot;
        public UILabel  Deconame;
        public List<UIButton> UIbtn;


     
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void LaunchbuttonOnclick(UILabel LabelText, UIButton uibutton)
        {
            if(null == LabelText || null == uibutton)
            {
                return;
            }

            string searchName = LabelText.text;
            for(int i = 0; i < UIbtn.Count; i++)
            {
                if(null != UIbtn[i] && UIbtn[i] == uibutton)
                {
                    UIbtn[i].isEnabled = false;
                }

                if(UIbtn[i] != uibutton)
                {
                    UIbtn[i].isEnabled = true;
                }
                    
            }   

            // For a label text of tree, the directory pattern is icon_deco_tree*, so a directory
            // named icon_deco_tree_big also matches.
            List<string> Flist =  GetFileList(GetDecoDirPattern(searchName), "*.png");
            CreateTexture(Flist);
        }



		private string GetDecoDirPattern(string SearchDicName)
		{
			return string.Format("icon_deco_{0}*", SearchDicName);
		}
		
		private List<string> GetFileList(string dirPattern, string filePattern)
		{
			List<string> fileList = new List<string>();
			// Both the directory search and the file search go down into subdirectories.
			string[] dirList = Directory.GetDirectories(Application.dataPath,  dirPattern, SearchOption.AllDirectories);
			foreach (string dir in dirList)
			{
				string[] objs =  Directory.GetFiles(dir, filePattern, SearchOption.AllDirectories);
				foreach (string obj in objs)
				{
					// Only the file name, with its .png extension, is kept. That name is what
					// CreateTexture later passes to Assets.Load.
					fileList.Add(Path.GetFileName(obj));
				}
			}
			return fileList;
		}

		public void CreateTexture(List<string> TextureFileList)
		{
            // The old icons are destroyed first, so each call replaces what the grid held.
            NGUITools.DestroyChildren(DecoGrid.transform);

            var GridGameObject = DecoGrid.gameObject;
			foreach (string filepath in TextureFileList)
			{
				//Create Deco-Background for Testing
				GameObject DecoCladdings = NGUITools.AddChild(GridGameObject, slot);
			    GameObject LabelBeneathIcon = NGUITools.AddChild(DecoCladdings.gameObject, Deconame);

                // The texture, collider and drag scroll components are added to each new child
                // before it is set up.
                DecoCladdings.AddComponent<UITexture>();
                DecoCladdings.AddComponent<BoxCollider>();
                DecoCladdings.AddComponent<UIDragScrollView>();

				Texture2D texture = Assets.Load<Texture2D>(filepath);

                DecoCladdings.name = filepath;
                DecoCladdings.gameObject.GetComponent<UITexture>().mainTexture = texture;
				// The icon and its collider are both 108 units, so the clickable area matches the
				// drawn size.
				DecoCladdings.gameObject.GetComponent<UITexture>().width = 108;
				DecoCladdings.gameObject.GetComponent<UITexture>().height = 108;
				
				BoxCollider collider = DecoCladdings.gameObject.GetComponent<BoxCollider>();
				int _ColliderSize = 108;
				collider.size = new Vector3(_ColliderSize, _ColliderSize, _ColliderSize);
                
                //Create Deco Label for Testing
                LabelBeneathIcon.AddComponent<UILabel>();
				UILabel label = LabelBeneathIcon.GetComponent<UILabel>();
			
				label.text = filepath;
                label.name = label.text + "Label";
				UIHelper.ChangeFont(LabelBeneathIcon);
	        	label.depth = 5;
	        	label.fontSize = 16;
	        	label.color = new Color32((byte) 0x00, (byte) 0x00, (byte) 0x00, (byte) 0xff);
	        	label.width = 150;
	        	label.height = 26;
                // The label sits 64.7 units below the icon's centre, past the icon's 54-unit
                // half-height.
                label.transform.localPosition = new Vector3(0, -64.7f, 0);
	       }

            // The grid is repositioned once, after all children have been added.
            DecoGrid.GetComponent<UIGrid>().Reposition();
        }
    }
}

/*
 * Groups a square of fruit trees under one particle effect. MakeGroup reads a length by length
 * block of tiles ending at the root tile, links every tree to the group, and creates the effect on
 * the centre tree. ChangeMemberComponent swaps one member for a replacement, and ClearGroup
 * unlinks all members and destroys the effect.
 */
using System;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Effect;
using Melvator.Data;

public class TreeGroup
{
	public FruitTree[,] Members;
	public Effect Effect;
	public int GroupLength;

	public void ChangeMemberComponent(FruitTree oldTree, FruitTree newTree)
	{
		if (null == oldTree || Members == null) {
			return;
		}

		int groupLength = Members.GetLength(0);
		for (int i = 0; i < groupLength; ++i) {
			for (int j = 0; j < Members.GetLength(1); ++j) {
				if (null == Members[i, j]) {
					continue;
				}
				// Only the first match is replaced; the new tree inherits the old tree's group
				// link and the old tree loses it.
				if (Members[i, j].Equals(oldTree)) {
					Members[i, j] = newTree;
					if (null != newTree) {
						newTree.TreeGroup = oldTree.TreeGroup;
					}
					oldTree.TreeGroup = null;
					return;
				}
			}
		}
	}

	public bool ClearGroup()
	{
        // member clear
        int count = Members.GetLength(0);
        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < Members.GetLength(1); ++j)
            {
                if (null == Members[i, j])
                {
                    continue;
                }
                Members[i, j].TreeGroup = null;
                Members[i, j] = null;
            }
        }

        // effect clear
        if (null != this.Effect)
        {
            UnityEngine.Object.DestroyImmediate(this.Effect.gameObject);
            this.Effect = null;
        }

		return true;
	}

	public bool MakeGroup(TempGroupInfo tempGroupInfo)
	{
		var length = tempGroupInfo.GroupLength;
		Members = new FruitTree[length, length];
		Facility mainFacility = null;

		// Example: length 3 takes the else branch and gives (int)1.5 = 1, so the centre is tile
		// (root - 1, root - 1). Length 2 gives (int)0.5 = 0, so the centre is the root tile
		// itself.
		bool isOdd = length % 2 == 0;
		int centerIndex = 0;
		if (isOdd) {
			centerIndex = (int)((length - 1) / 2f);
		}
		else {
			centerIndex = (int)(length / 2f);
		}

		// create members
		for (int i = 0; i < length; ++i) {
			for (int j = 0; j < length; ++j) {
				// Tiles are walked back from the root and stored mirrored. With length 2 and root
				// (5, 5), tile (5, 5) goes to [1, 1] and tile (4, 4) goes to [0, 0].
				Facility member = Melvator.Farm.Farm.Instance.Terrain.Tiles.GetBuilding(tempGroupInfo.RootCol - i, tempGroupInfo.RootRow - j);
				// A missing tile or a non-fruit-tree tile stops the grouping with false, before
				// GroupLength is set or an effect is made.
				if (member == null) {
					return false;
				}
				FruitTree tree = member as FruitTree;
				if (tree == null) {
					return false;
				}
				Members[length - 1 - i, length - 1 - j] = tree;
				tree.TreeGroup = this;

				if (i == centerIndex && j == centerIndex) {
					mainFacility = member;
				}
			}
		}

		GroupLength = tempGroupInfo.GroupLength;

		if (mainFacility != null) {
			MakeEffect(mainFacility as FruitTree);
		}

		return true;
	}

	public void MakeEffect(FruitTree facility)
	{
		Vector3 pos = facility.transform.localPosition;
		Effect = Effect.CreateWithPreload("Effect/CropParticle", pos);
        if (null != Effect)
        {
			if (FacilityType.FruitTree == facility.Data.Type) {
				// Fruit tree types get a shifted, larger effect; other types keep the tree's
				// position and use a flatter scale.
				Effect.transform.localPosition = new Vector3(pos.x - 0.72f, pos.y + 1.87f, pos.z - 0.64f);
				Effect.transform.localScale = new Vector3(2.25f, 1.9f, 1.0f);
			}
			else {
				Effect.transform.localScale = new Vector3(2.2f, 1.4f, 1.0f);
			}

            // 랜덤 재생
            TextureLoop textureLoop = Effect.GetComponent<TextureLoop>();
            if (null != textureLoop)
            {
                textureLoop.framesPerSecond = UnityEngine.Random.Range(20f, 27f);
            }


			GameObject letterFX = Effect.gameObject;
			// The render queue is written to the shared material, so every renderer using that
			// material gets the same queue.
			if (letterFX.GetComponent<Renderer>().sharedMaterial.renderQueue != 3910) {
				letterFX.GetComponent<Renderer>().sharedMaterial.renderQueue = 3910;
			}
		}
	}
}

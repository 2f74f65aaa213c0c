/*
 * Plays a sprite-sheet animation on a quad by rewriting its mesh UVs from a coroutine, and mirrors
 * the frame to face left or right. OnEnable copies the state list from a child FarmUnit2DInfo into
 * a name-keyed table and starts UpdateCoroutine. PlayAni picks the current state and rewinds its
 * frame, and SetAniDir sets the facing. On each tick the coroutine turns CurrentFrame into a grid
 * cell and passes it to ChangeUv. Nothing animates until PlayAni has chosen a state.
 */
namespace Melvator.Farm.Unit
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 2D 에니메이션 구조를 가진 캐릭터
    /// </summary>
    public class FarmUnit2D : FarmUnit
    {
        /// <summary>
        /// Keyed by each state's StateType name, so the argument to PlayAni must match that enum
        /// name exactly.
        /// </summary>
        private Dictionary<string, FarmUnit2DInfo.AniState> AniStates;
        private FarmUnit2DInfo.AniState CurAniState;
        private MeshFilter MeshFilter;
        private int HeightMaxFrame;
        private int WidthMaxFrame;
        /// <summary>
        /// Index into the sheet, counted row by row from the top-left cell, running from StartFrame
        /// to EndFrame inclusive.
        /// </summary>
        private int CurrentFrame;
        private bool FrameRewound;
        private bool IsLeft;

        public void OnEnable()
        {
            IsLeft = true;

            FarmUnit2DInfo farmUnit2DInfo = base.gameObject.GetComponentInChildren<FarmUnit2DInfo>();
            if (farmUnit2DInfo == null) { return; }

            MeshFilter = farmUnit2DInfo.MeshFilter;
            if (MeshFilter == null) { return; }

            if (farmUnit2DInfo.AniStates == null || farmUnit2DInfo.AniStates.Count <= 0) {  return; }
            // Any early return above leaves AniStates unset and the coroutine stopped, so PlayAni
            // then does nothing. Add throws if two states share a StateType.
            this.AniStates = new Dictionary<string, FarmUnit2DInfo.AniState>();
            for (int i = 0; i < farmUnit2DInfo.AniStates.Count; i++)
            {
                this.AniStates.Add(farmUnit2DInfo.AniStates[i].StateType.ToString(), farmUnit2DInfo.AniStates[i]);
            }

            this.HeightMaxFrame = farmUnit2DInfo.HeightMaxFrame;
            this.WidthMaxFrame = farmUnit2DInfo.WidthMaxFrame;

            // Started by name so that OnDisable can stop it by the same name.
            base.StartCoroutine("UpdateCoroutine");
        }

        public void OnDisable()
        {
            base.StopCoroutine("UpdateCoroutine");
        }

        private IEnumerator UpdateCoroutine()
        {
            // Each cell's share of the texture: a sheet 4 cells wide and 2 high gives cells of
            // 0.25 by 0.5. WidthMaxFrame must be nonzero because it also divides the frame index.
            Vector2 frameSize = new Vector2(1.0f / this.WidthMaxFrame, 1.0f / this.HeightMaxFrame);

            // One array, reused on every tick and handed to ChangeUv.
            Vector2[] uvs = new Vector2[4];
            Vector2 prevUv = new Vector2();
            while (true)
            {
                if (this.CurAniState != null)
                {
                    Vector2 size = frameSize;

                    // Row and column of the frame: with 4 columns, frame 5 is row 1, column 1, so
                    // the cell's corner is (0.25, -0.5). Rows step downward as negative v.
                    int hWeight = this.CurrentFrame / this.WidthMaxFrame;
                    int wWeight = this.CurrentFrame - (hWeight * this.WidthMaxFrame);

                    prevUv.x = wWeight * size.x;
                    prevUv.y = -hWeight * size.y;

                    this.ChangeUv(prevUv, size, uvs);
                    this.FrameRewound = false;

                    yield return new WaitForSeconds(this.CurAniState.FrameWaitTime);

                    // The frame advances only after the wait, so a PlayAni call made during the
                    // wait shows its StartFrame on the next tick.
                    if (!this.FrameRewound && ++this.CurrentFrame > this.CurAniState.EndFrame)
                    {
                        this.CurrentFrame = this.CurAniState.StartFrame;
                    }

                }
                else
                {
                    yield return null;
                }
            }
        }

        public override void PlayAni(string aniName)
        {
            if (this.AniStates == null)
            {
                return;
            }

            FarmUnit2DInfo.AniState curAniState = null;
            if (!AniStates.TryGetValue(aniName, out curAniState))
            {
                return;
            }

            if (curAniState == null)
            {
                return;
            }

            this.CurAniState = curAniState;
            this.CurrentFrame = curAniState.StartFrame;
            this.FrameRewound = true;
        }

        /// <summary>
        /// 이동해야할 지점에 따라서 좌우 애니메이션 설정
        /// </summary>
        /// <param name="dest"></param>
        public void SetAniDir(Vector3 dest)
        {
            // dest에서 현재 객체 위치만큼 뺀다.
            Vector3 d = dest - base.gameObject.transform.position;

            // up 벡터와 평면이 되는 벡터를 구한다.
            Vector3 axis = Vector3.Cross(new Vector3(-1, 0, -1), d);

            // 내적해서 왼쪽인지 오른쪽인지 판단
            float dir = Vector3.Dot(axis, base.gameObject.transform.up);

            // The cross product with the diagonal (-1,0,-1) points up or down depending on which
            // side of that line dest lies. With an upright transform, an offset of (-1,0,1) gives
            // (0,2,0) and faces left, and (1,0,-1) gives (0,-2,0) and faces right. A zero offset
            // counts as left.
            this.IsLeft = dir >= 0;
        }

        public void SetAniDir(bool isLeft)
        {
            this.IsLeft = isLeft;
        }

        /// <summary>
        /// Facing left keeps the cell's u order. Facing right swaps the left and right u values, so
        /// the same cell is drawn mirrored. The order of entries in uvs must match the quad's
        /// vertex order.
        /// </summary>
        public void ChangeUv(Vector2 prevPos, Vector2 size, Vector2[] uvs)
        {
            if (this.IsLeft)
            {
                uvs[0].x = prevPos.x;
                uvs[0].y = prevPos.y - size.y;
                uvs[1].x = prevPos.x + size.x;
                uvs[1].y = prevPos.y;
                uvs[2].x = prevPos.x + size.x;
                uvs[2].y = prevPos.y - size.y;
                uvs[3].x = prevPos.x;
                uvs[3].y = prevPos.y;
            }
            else
            {
                uvs[0].x = prevPos.x + size.x;
                uvs[0].y = prevPos.y - size.y;
                uvs[1].x = prevPos.x;
                uvs[1].y = prevPos.y;
                uvs[2].x = prevPos.x;
                uvs[2].y = prevPos.y - size.y;
                uvs[3].x = prevPos.x + size.x;
                uvs[3].y = prevPos.y;
            }

            // Reading MeshFilter.mesh gives this renderer its own mesh instance, so units that
            // share a mesh asset animate independently.
            this.MeshFilter.mesh.uv = uvs;
        }
    }
}

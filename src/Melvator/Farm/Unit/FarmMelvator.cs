/*
 * Runs one wandering melvator as a state machine whose states are coroutines started and stopped
 * by name. SetState is the only switch point: it stops the running coroutine, frees any decoration
 * in use, records the new name in currentState and starts the coroutine of that name. Wait, the
 * happy states and UseDeco walk or animate and return to Wait through SetState, while col and row
 * hold the tile the unit counts as its own.
 */
namespace Melvator.Farm.Unit
{
    using System.Collections;
    using Melvator.Types;
    using Melvator.UnityUtils;
    using UnityEngine;

    /// <summary>
    /// 농장을 돌아다니는 멜베이터. 상태(State)마다 같은 이름의 코루틴이 돈다: Wait 는 가만히 있다가
    /// 가까운 빈 칸으로 걸어가고, BigHappy/RandomHappy 는 기뻐한 뒤 Wait 로 돌아가며, UseDeco 는
    /// 장식까지 걸어가 잠시 쓰고 돌아온다. ForceWait 동안은 걷지 않는다.
    /// </summary>
    public class FarmMelvator : FarmUnit
    {
        public enum State
        {
            Wait,
            RewardReady,
            BigHappy,
            RandomHappy,
            UseDeco,
        }

        private const string WalkAni = "Walk";
        private const float HappyTime = 2f;
        private const float UseDecoTime = 5f;

        public MelvatorType Type;
        public Farm Farm;
        public bool ForceWait;
        /// <summary>
        /// 설치된 칸(col, row)이 정해져 있으면 SetInfo 가 그 칸에 세운다. 아니면 멜베이터 시설의 칸에, 시설이 없으면 농장의 빈 칸에 세운다.
        /// </summary>
        public bool IsLandPositionFixed;
        public int col;
        public int row;

        private Deco usingDeco;

        public bool IsBusy
        {
            // Only Wait counts as idle; RewardReady, whose coroutine ends at once, keeps the unit
            // busy until SetState is called again.
            get { return this.ForceWait || this.currentState != State.Wait.ToString(); }
        }

        /// <summary>
        /// 농장에 처음부터 있는 기본 멜베이터를 만든다. 설 곳이 없으면 null.
        /// </summary>
        public static FarmMelvator CreateBase(Farm farm)
        {
            GameObject prefab = Assets.Load<GameObject>("Melvator/Base.prefab");
            if (prefab == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(prefab) as GameObject;
            FarmMelvator melvator = go.GetComponent<FarmMelvator>();
            if (melvator == null)
            {
                melvator = go.AddComponent<FarmMelvator>();
            }
            melvator.Type = MelvatorType.Base;
            melvator.Farm = farm;
            melvator.SetAnimator(go.GetComponentInChildren<Animator>());
            melvator.minMoveDistance = 0.5f;
            melvator.radius = 0.6f;
            melvator.moveSpeed = 0.45f;
            melvator.turnSpeed = 5f;
            // Searches outward from the farm's middle tile up to half the column count away; if no
            // tile is free, the new object is destroyed and nothing is returned.
            if (!melvator.FindFreeTile(Define.FarmColSize / 2, Define.FarmRowSize / 2, Define.FarmColSize / 2))
            {
                Object.Destroy(go);
                return null;
            }
            melvator.SetInfo();
            return melvator;
        }

        /// <summary>
        /// 서 있을 칸을 정해 그 자리에 세우고 Wait 상태로 시작한다.
        /// </summary>
        public void SetInfo()
        {
            Facility facility = base.GetComponent<Facility>();
            // A Facility with a model and a placed column (Col >= 0) takes precedence; otherwise
            // the search restarts from the current col, row, whose own tile is tried first, so a
            // tile CreateBase already found is kept while still free.
            if (!this.IsLandPositionFixed && facility != null && facility.Model != null && facility.Col >= 0)
            {
                this.col = facility.Col;
                this.row = facility.Row;
            }
            else if (!this.IsLandPositionFixed)
            {
                this.FindFreeTile(this.col, this.row, Define.FarmColSize / 2);
            }
            base.transform.position = Coordinate.CalcStructPosition(this.col, this.row, 1, 1);
            this.SetState(State.Wait);
        }

        public void SetState(State state)
        {
            if (!string.IsNullOrEmpty(this.currentState))
            {
                // Stopping by name works only on coroutines started by name, which is why every
                // state coroutine is started with a string below.
                base.StopCoroutine(this.currentState);
            }
            this.ReleaseDeco();
            this.currentState = state.ToString();
            if (base.gameObject.activeInHierarchy)
            {
                base.StartCoroutine(this.currentState);
            }
        }

        /// <summary>
        /// 머리 위에 감정 말풍선을 띄운다.
        /// </summary>
        public void SetEmotion(EmotionType emotion)
        {
            Effect.Effect effect = Effect.Effect.Create(string.Format("Emotion/{0}.prefab", emotion), base.transform.position + Vector3.up);
            if (effect != null)
            {
                effect.transform.parent = base.transform;
                Object.Destroy(effect.gameObject, HappyTime);
            }
        }

        /// <summary>
        /// 비어 있는 자리가 있으면 그 장식으로 걸어가 쓴다. 바쁜 동안은 무시한다.
        /// </summary>
        public void MoveToDeco(Deco deco)
        {
            if (this.IsBusy || deco == null || !deco.Use(this))
            {
                return;
            }
            // Use is called first, so a decoration with no free place leaves the state untouched.
            // usingDeco is set only after SetState, because SetState's ReleaseDeco would otherwise
            // unuse the decoration just taken.
            this.SetState(State.UseDeco);
            this.usingDeco = deco;
        }

        private void ReleaseDeco()
        {
            if (this.usingDeco != null)
            {
                this.usingDeco.Unuse(this);
            }
            this.usingDeco = null;
        }

        private IEnumerator Wait()
        {
            while (true)
            {
                this.PlayAni(State.Wait.ToString());
                yield return new WaitForSeconds(Random.Range(2f, 5f));
                if (this.ForceWait)
                {
                    continue;
                }
                // Integer Random.Range excludes its upper bound, so each axis moves -2 to 2 tiles,
                // e.g. from (10, 4) to anywhere in (8..12, 2..6); a blocked pick is dropped and
                // retried after the next pause.
                int nextCol = this.col + Random.Range(-2, 3);
                int nextRow = this.row + Random.Range(-2, 3);
                if (!this.IsFreeTile(nextCol, nextRow))
                {
                    continue;
                }
                yield return this.WalkTo(Coordinate.CalcStructPosition(nextCol, nextRow, 1, 1));
                this.col = nextCol;
                this.row = nextRow;
            }
        }

        private IEnumerator RewardReady()
        {
            this.PlayAni(State.Wait.ToString());
            yield break;
        }

        private IEnumerator BigHappy()
        {
            this.SetEmotion(EmotionType.Bighappy);
            yield return this.Happy(State.BigHappy);
        }

        private IEnumerator RandomHappy()
        {
            yield return new WaitForSeconds(Random.Range(0f, 1f));
            this.SetEmotion(EmotionType.Happy);
            yield return this.Happy(State.RandomHappy);
        }

        private IEnumerator Happy(State state)
        {
            this.PlayAni(state.ToString());
            yield return new WaitForSeconds(HappyTime);
            this.SetState(State.Wait);
        }

        private IEnumerator UseDeco()
        {
            // Yields one frame first because StartCoroutine runs this body at once inside
            // SetState, before MoveToDeco has set usingDeco.
            yield return null;
            Deco deco = this.usingDeco;
            Transform useObject = deco != null ? deco.GetUseObject(this) : null;
            if (useObject != null)
            {
                Vector3 home = base.transform.position;
                yield return this.WalkTo(useObject.position);
                base.transform.rotation = useObject.rotation;
                this.PlayAni(deco.decoType.ToString());
                yield return new WaitForSeconds(UseDecoTime);
                // Releases the decoration before walking home; clearing usingDeco keeps SetState's
                // ReleaseDeco from unusing it a second time.
                deco.Unuse(this);
                this.usingDeco = null;
                yield return this.WalkTo(home);
            }
            // Also reached when the decoration has no use object for this unit; SetState then
            // releases the decoration.
            this.SetState(State.Wait);
        }

        /// <summary>
        /// 목적지를 바라보며 걷는다. 끌려가는 중(ForceWait)이면 멈춘다.
        /// </summary>
        private IEnumerator WalkTo(Vector3 dest)
        {
            this.PlayAni(WalkAni);
            // Move returns false once within minMoveDistance; ForceWait also ends the loop,
            // leaving the unit where it stands.
            while (!this.ForceWait && this.Move(dest))
            {
                Vector3 dir = dest - base.transform.position;
                dir.y = 0f;
                if (dir != Vector3.zero)
                {
                    // Turns part of the way each frame at turnSpeed times the frame time; a zero
                    // direction is skipped because LookRotation needs a non-zero vector.
                    base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(dir), this.turnSpeed * Time.deltaTime);
                }
                yield return null;
            }
            this.PlayAni(State.Wait.ToString());
        }

        private bool IsFreeTile(int col, int row)
        {
            // A tile must be walkable for this unit and landable as a 1x1 footprint with no
            // facility excluded.
            return this.Farm != null && this.Farm.Terrain.Tiles.IsWalkable(col, row, this) && User.Instance.IsLandable(col, row, 1, 1, null, (Data.FacilityData)null);
        }

        /// <summary>
        /// (col, row) 에서 가까운 칸부터 range 안에서 설 수 있는 칸을 찾아 col, row 에 넣는다.
        /// </summary>
        private bool FindFreeTile(int centerCol, int centerRow, int range)
        {
            for (int distance = 0; distance <= range; distance++)
            {
                // Each ring gets 8 random tries inside the square of half-width distance, e.g.
                // distance 2 picks from a 5x5 square and distance 0 only the centre; if all fail,
                // col and row stay unchanged.
                for (int i = 0; i < 8; i++)
                {
                    int nextCol = centerCol + Random.Range(-distance, distance + 1);
                    int nextRow = centerRow + Random.Range(-distance, distance + 1);
                    if (this.IsFreeTile(nextCol, nextRow))
                    {
                        this.col = nextCol;
                        this.row = nextRow;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

using System.Collections;
using System.Linq;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UnityUtils;

namespace Melvator.Tutorial
{
    /// <summary>
    /// 튜토리얼 진행. 첫 농장에서는 도입부와 해피세컨즈를 차례로, 그 뒤로는 각 컨텐츠를 처음 열 때
    /// 그 단계를 한 번 진행한다. 단계마다 안내 스토리("Tutorial.{단계}.1")를 보여주고, 플레이어가 농장에서
    /// 그 단계를 해낸 것을 기다린 뒤 TutorialAction 으로 서버에 기록한다. 도입부 스토리의 스킵은 도입부(1 ~ 15)를
    /// 스킵으로 기록한다. 단계가 진행되는 동안에는 플레이어의 차례에만 IsEnable 이 true 다.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        static Tutorial instance;

        public static Tutorial Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("Tutorial");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Tutorial>();
                }
                return instance;
            }
        }

        /// <summary>
        /// 첫 농장에서 차례로 진행하는 단계.
        /// </summary>
        static readonly TutorialStep[] Flow =
        {
            TutorialStep.Intro_1, TutorialStep.Intro_2, TutorialStep.Intro_3, TutorialStep.FeedingChickens,
            TutorialStep.BuildingFeedMill, TutorialStep.ProduceChickenFeed, TutorialStep.AddingFields,
            TutorialStep.BuildingOven, TutorialStep.InputName, TutorialStep.HappySeconds
        };

        bool running = false;
        bool paused = false;
        /// <summary>
        /// 단계가 플레이어의 조작(먹이 주기, 건설, 생산)을 기다리는 중.
        /// </summary>
        bool waiting = false;

        public TutorialStep CurrentStep { get; private set; } = TutorialStep.End;

        public bool IsFinishedHappySeconds { get; private set; }

        /// <summary>
        /// 이 기기에서 시작한 마지막 단계. 다시 시작할 때 이미 본 도입부 스토리를 건너뛴다.
        /// </summary>
        public string tutorialPrefsKey
        {
            get { return string.Format("{0}.Tutorial", User.Instance.UserId); }
        }

        /// <summary>
        /// 자기 농장을 처음 그렸을 때 남은 단계를 이어서 진행한다.
        /// </summary>
        public void Init()
        {
            paused = false;
            IsFinishedHappySeconds = IsDone(TutorialStep.HappySeconds);
            CurrentStep = NextStep();
            if (!running && CurrentStep != TutorialStep.End)
            {
                StartCoroutine(RunFlow());
            }
        }

        /// <summary>
        /// 다른 농장을 방문하는 동안 멈춘다.
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        /// <summary>
        /// 입력을 받아도 되는지. 단계가 진행되는 동안에는 플레이어의 차례에만, 그 단계가 가리키는 농장의 시설과
        /// 카메라, 상점을 여는 농장 UI 의 입력만 받는다.
        /// </summary>
        public bool IsEnable(object sender = null)
        {
            return !running || paused || (waiting && (sender == null || sender is Facility || sender is UIFacility || sender is MainCamera || sender is FarmUI));
        }

        public void ClearPrefs()
        {
            ObscuredPrefs.DeleteKey(tutorialPrefsKey);
        }

        /// <summary>
        /// 서버에서 튜토리얼을 초기화한 뒤: 진행 중인 단계를 버리고 다음 Init 에서 처음부터 시작한다.
        /// </summary>
        public void ClearAll()
        {
            StopAllCoroutines();
            running = false;
            paused = false;
            waiting = false;
            IsFinishedHappySeconds = false;
            CurrentStep = TutorialStep.End;
            ClearPrefs();
        }

        public void CheckFruitTreeTutorial()
        {
            Begin(TutorialStep.FruitTree);
        }

        public void CheckFollowTutorial()
        {
            Begin(TutorialStep.Follow);
        }

        public void CheckDestroyObstacleTutorial()
        {
            Begin(TutorialStep.DestroyObstacle);
        }

        public void CheckBuildingMoveTutorial()
        {
            Begin(TutorialStep.BuildingMove);
        }

        /// <summary>
        /// true 면 광고 단계가 시작되어, 호출한 쪽은 이번에는 광고를 불러오지 않는다.
        /// </summary>
        public bool CheckRoadsideShopAdsTutorial()
        {
            return Begin(TutorialStep.RoadsideShopAds);
        }

        bool IsDone(TutorialStep step)
        {
            return User.Instance.TutorialStep != null && User.Instance.TutorialStep.ContainsKey((int)step);
        }

        TutorialStep NextStep()
        {
            foreach (var step in Flow)
            {
                if (!IsDone(step))
                {
                    return step;
                }
            }
            return TutorialStep.End;
        }

        bool Begin(TutorialStep step)
        {
            if (running || IsDone(step) || User.Instance.IsVisiting)
            {
                return false;
            }
            StartCoroutine(RunStep(step));
            return true;
        }

        IEnumerator RunFlow()
        {
            while (CurrentStep != TutorialStep.End)
            {
                yield return StartCoroutine(RunStep(CurrentStep));
                if (!IsDone(CurrentStep))
                {
                    // 서버가 받아주지 않은 단계는 다음 Init 에서 다시 진행한다.
                    yield break;
                }
                CurrentStep = NextStep();
            }
        }

        IEnumerator RunStep(TutorialStep step)
        {
            running = true;
            while (paused)
            {
                yield return null;
            }

            bool isIntro = (int)step <= (int)TutorialStep.InputName;
            bool seen = ObscuredPrefs.GetInt(tutorialPrefsKey, 0) == (int)step;
            ObscuredPrefs.SetInt(tutorialPrefsKey, (int)step);
            bool skipped = false;
            if (!seen)
            {
                bool closed = false;
                StoryUI story = UIManager.Instance.Open<StoryUI>();
                if (story != null)
                {
                    var skip = EventDelegate.Add(story.BtnSkip.onClick, () => skipped = true);
                    story.Show(string.Format("Tutorial.{0}.1", step), null, new EventDelegate(() => closed = true));
                    while (!closed)
                    {
                        yield return null;
                    }
                    story.BtnSkip.onClick.Remove(skip);
                }
            }
            if (!skipped)
            {
                yield return StartCoroutine(WaitForPlayer(step));
            }

            var action = new TutorialAction(User.Instance.Context, (int)step, isIntro && skipped, GameSettings.Locale);
            var helper = new ActionHelper<ResponseBase>(action);
            yield return helper.StartCoroutine(response =>
            {
                if (step == TutorialStep.HappySeconds)
                {
                    IsFinishedHappySeconds = true;
                }
                Analytics.Logger.Retention.Tutorial(step.ToString());
                return true;
            });
            running = false;
        }

        /// <summary>
        /// 플레이어가 농장에서 그 단계를 해낼 때까지 기다린다: 닭에게 먹이를 주고, 사료 공장을 놓고, 사료를 만들고,
        /// 밭을 더하고, 오븐을 놓아 굽는다. 이름 입력은 입력 창이 이름을 받고 닫힐 때까지.
        /// </summary>
        IEnumerator WaitForPlayer(TutorialStep step)
        {
            if (step == TutorialStep.InputName)
            {
                UIManager.Instance.Open<TutorialInputNameUI>();
                while (UIManager.Instance.IsOpened<TutorialInputNameUI>())
                {
                    yield return null;
                }
                yield break;
            }

            int fields = Count(Define.FieldId, false);
            waiting = true;
            while (paused || !IsDoneByPlayer(step, fields))
            {
                yield return null;
            }
            waiting = false;
        }

        bool IsDoneByPlayer(TutorialStep step, int fields)
        {
            switch (step)
            {
                case TutorialStep.FeedingChickens: return Count(Define.ChickenId, true) > 0;
                case TutorialStep.BuildingFeedMill: return Count(Define.FeedFactoryId, false) > 0;
                case TutorialStep.ProduceChickenFeed: return Count(Define.FeedFactoryId, true) > 0;
                case TutorialStep.AddingFields: return Count(Define.FieldId, false) > fields;
                case TutorialStep.BuildingOven: return Count(Define.OvenId, true) > 0;
                default: return true;
            }
        }

        /// <summary>
        /// 내 농장에 있는 그 시설의 수. producing 이면 생산 중인 것만 센다.
        /// </summary>
        int Count(string dataId, bool producing)
        {
            return User.Instance.Facility.Values.Count(f => f.DataId == dataId && (!producing || f.Producing.Count > 0));
        }
    }
}

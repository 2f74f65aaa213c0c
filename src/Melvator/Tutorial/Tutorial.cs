using System.Collections;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UnityUtils;

namespace Melvator.Tutorial
{
    /// <summary>
    /// 튜토리얼 진행. 첫 농장에서는 도입부와 해피세컨즈를 차례로, 그 뒤로는 각 컨텐츠를 처음 열 때
    /// 그 단계를 한 번 진행한다. 단계마다 안내 스토리("Tutorial.{단계}.1")를 보여주고 TutorialAction 으로
    /// 서버에 기록한다. 단계가 진행되는 동안에는 IsEnable 이 false 라서 농장과 UI 의 입력이 막힌다.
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
        /// 첫 농장에서 차례로 진행하는 단계. 도입부(1 ~ 15)는 Intro_1 의 스킵 한 번으로 기록된다.
        /// </summary>
        static readonly TutorialStep[] Flow = { TutorialStep.Intro_1, TutorialStep.HappySeconds };

        bool running = false;
        bool paused = false;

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
        /// 입력을 받아도 되는지. 단계가 진행되는 동안에는 누구의 입력도 받지 않는다.
        /// </summary>
        public bool IsEnable(object sender = null)
        {
            return !running || paused;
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

            bool seen = ObscuredPrefs.GetInt(tutorialPrefsKey, 0) == (int)step;
            ObscuredPrefs.SetInt(tutorialPrefsKey, (int)step);
            if (!seen)
            {
                bool closed = false;
                StoryUI story = UIManager.Instance.Open<StoryUI>();
                if (story != null)
                {
                    story.Show(string.Format("Tutorial.{0}.1", step), null, new EventDelegate(() => closed = true));
                    while (!closed)
                    {
                        yield return null;
                    }
                }
            }

            bool isIntro = (int)step <= (int)TutorialStep.InputName;
            var action = new TutorialAction(User.Instance.Context, (int)step, isIntro, GameSettings.Locale);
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
    }
}

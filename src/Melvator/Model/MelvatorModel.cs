using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Data;
using Melvator.Struct;

namespace Melvator.Model {
    /// <summary>
    /// 퀀톤 한 마리: 레벨, 경험치, 에너지, 먹이 대기열, 다음 보상 시각과 받을 보상.
    /// 경험치와 에너지는 레벨의 상한까지만 찬다.
    /// </summary>
    public class MelvatorModel {
        public MelvatorModel() {
            Name = string.Empty;
            Level = 1;
            Queue = new List<DataInfo>();
            Reward = new List<DataInfo>();
        }

        // 새 퀀톤은 시설 이름을 사용자의 언어로 이름 삼고, 에너지를 가득 채운 채 대기한다.
        public MelvatorModel(long startAt, long finishAt, string dataId, string locale) : this() {
            DataId = dataId;
            StartAt = startAt;
            FinishAt = finishAt;
            Name = L.Get(string.Format("{0}|Facility.{1}", locale, dataId), true);
            State = MelvatorState.Idle;
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == dataId && x.Level == 1);
            if (data != null) {
                Energy = data.Energy;
            }
        }

        public string DataId { get; set; }
        public string Name { get; set; }
        public ObscuredInt Level { get; set; }
        public ObscuredInt Exp { get; set; }
        public ObscuredInt Energy { get; set; }
        public MelvatorState State { get; set; }
        public long StartAt { get; set; }
        public long FinishAt { get; set; }
        public int ActionCount { get; set; }
        public List<DataInfo> Queue { get; set; }
        public List<DataInfo> Reward { get; set; }

        public bool CheckSpendEnergy(int energy) {
            return (int)Energy >= energy;
        }

        public void SpendEnergy(int energy) {
            Energy = System.Math.Max(0, (int)Energy - energy);
        }

        public void EarnEnergy(int energy, int maxEnergy) {
            Energy = System.Math.Min(maxEnergy, (int)Energy + energy);
        }

        public void EarnExp(int exp, int maxExp) {
            Exp = System.Math.Min(maxExp, (int)Exp + exp);
        }

        // 경험치가 가득 찬 뒤 재료를 써서 레벨을 올리면 경험치는 새 레벨에서 다시 찬다.
        public void EarnLevel() {
            Level = (int)Level + 1;
            Exp = 0;
        }

        // 경험치가 현재 레벨의 상한에 찼고 다음 레벨이 있으면 레벨업할 수 있다.
        public bool CheckFullExp() {
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == DataId && x.Level == (int)Level);
            QltonsData nextData = ConstData.Instance.Qltons.Find(x => x.DataId == DataId && x.Level == (int)Level + 1);
            return data != null && nextData != null && (int)Exp >= data.Exp;
        }

        public void EndAction() {
            State = MelvatorState.Idle;
        }
    }
}

/*
 * Server-side actions on one owned companion, each found by object id in the user's Qltons and
 * matched to the master row for its DataId and current Level. The two instant actions charge
 * premium cash, priced linearly on the missing amount. They then fill energy or experience to that
 * level's cap and log the before and after values. Level-up checks every material before spending
 * any, then raises the level. Naming only returns RunOnServer, so its work happens on the server.
 */
using Melvator.Schema;
using Melvator.Util;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Log;

namespace Melvator.GameAction.ShopMelvator
{
    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.Melvator_Instant_FullEnergy, typeof(Response.ResponseBase), Attribute.ActionInfoOption.Default)]
    public class MelvatorInstantFullEnergyAction : ActionBase
    {
        public MelvatorInstantFullEnergyAction(Context.BaseSessionContext context, string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }
        public string ObjectId { get; set; }
        public override Response.ResponseBase Execute()
        {
            Response.ResponseBase result = new Response.ResponseBase();
            UserSchema user = this.Context.User;
            // An unknown object id fails with NotExistsMelvator before any master data or cash is
            // touched.
            if (!user.Qltons.ContainsKey(this.ObjectId)) return (Response.ResponseBase)ResultType.NotExistsMelvator;
            Model.MelvatorModel melvator = user.Qltons[this.ObjectId];
            // The master row is keyed by DataId and Level, so the cap used below belongs to the
            // current level. If no row matches, the action returns NotExistsData.
            Data.QltonsData melvatorData = Data.ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (melvatorData == null) return (Response.ResponseBase)ResultType.NotExistsData;

            // 回復に必要なエネルギー量
            int spendEnergy = melvatorData.Energy - (int)melvator.Energy;
            // A companion that is already full, or above the cap, is rejected as Invalid, so no
            // cash is charged for a zero or negative refill.
            if (spendEnergy <= 0) return (Response.ResponseBase)ResultType.Invalid;

            // 必要な分の回復金額を計算する
            float a = Data.SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 0.5f);
            float b = Data.SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 2);
            // The price is a times the missing amount plus b, truncated toward zero. With the
            // defaults 0.5 and 2, a cap of 10 and energy of 3 give 7 missing and (int)5.5 = 5
            // cash.
            int spendCash = (int)((a * spendEnergy) + b);

            // キャッシュのチェック
            if (!CashHelper.GetHelper().SpendCash(this.Context, spendCash, CashHelper.CashSpendType.MELVATOR_INST_FULL_ENERGY)) return (Response.ResponseBase)ResultType.NotEnoughCash;
            user.EventSpendCurrency(this.GameObject, "10200000", spendCash);

            // エネルギーを満タンにする
            int originalEnergy = (int)melvator.Energy;
            melvator.Energy = melvatorData.Energy;
            Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, string.Format("feed_instant cash:{0}", spendCash), "energy", originalEnergy, (int)melvator.Energy);

            result.Result = ResultType.OK;
            return result;
        }
    }

    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.Melvator_Instant_FullExp, typeof(Response.ResponseBase), Attribute.ActionInfoOption.Default)]
    public class MelvatorInstantFullExpAction : ActionBase
    {
        public MelvatorInstantFullExpAction(Context.BaseSessionContext context, string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }
        public string ObjectId { get; set; }
        public override Response.ResponseBase Execute()
        {
            Response.ResponseBase result = new Response.ResponseBase();
            UserSchema user = this.Context.User;
            if (!user.Qltons.ContainsKey(this.ObjectId)) return (Response.ResponseBase)ResultType.NotExistsMelvator;
            Model.MelvatorModel melvator = user.Qltons[this.ObjectId];
            Data.QltonsData melvatorData = Data.ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (melvatorData == null) return (Response.ResponseBase)ResultType.NotExistsData;

            // 満タンに必要な経験値量
            int spendExp = melvatorData.Exp - (int)melvator.Exp;
            // As with energy, a gap of zero or less is Invalid, so nothing is charged.
            if (spendExp <= 0) return (Response.ResponseBase)ResultType.Invalid;

            // 必要な分の回復金額を計算する
            float a = Data.SettingData.GetSettingValueAsFloat("MelvatorFullExpA", 1f);
            float b = Data.SettingData.GetSettingValueAsFloat("MelvatorFullExpB", 3);
            // With the defaults 1 and 3, a cap of 20 and 5 current experience give 15 missing and
            // 18 cash.
            int spendCash = (int)((a * spendExp) + b);

            // キャッシュのチェック
            if (!CashHelper.GetHelper().SpendCash(this.Context, spendCash, CashHelper.CashSpendType.MELVATOR_INST_FULL_EXP)) return (Response.ResponseBase)ResultType.NotEnoughCash;
            user.EventSpendCurrency(this.GameObject, "10200000", spendCash);

            // 経験値を満タンにする
            int originalExp = (int)melvator.Exp;
            // Experience is set straight to the level's cap; the level itself is not raised here.
            melvator.Exp = melvatorData.Exp;
            Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, string.Format("feed_instant cash:{0}", spendCash), "exp", originalExp, (int)melvator.Exp);

            result.Result = ResultType.OK;
            return result;
        }
    }
	
    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.Melvator_LevelUp, typeof(Response.ResponseBase), Attribute.ActionInfoOption.Default)]
    public class MelvatorLevelUpAction : ActionBase
    {
        public MelvatorLevelUpAction(Context.BaseSessionContext context, string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override Response.ResponseBase Execute()
        {
            Response.ResponseBase result = new Response.ResponseBase();
            UserSchema user = this.Context.User;
            // A missing key returns NotExistsModel here, unlike the instant actions, which return
            // NotExistsMelvator.
            if (!user.Qltons.ContainsKey(this.ObjectId)) return (Response.ResponseBase)ResultType.NotExistsModel;

            Model.MelvatorModel melvator = user.Qltons[this.ObjectId];
            Data.QltonsData melvatorData = Data.ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (melvatorData == null) return (Response.ResponseBase)ResultType.NotExistsData;

            // Every material is checked first and nothing is spent inside the loop, so a shortfall
            // on any one leaves the user's holdings unchanged. Ids found in the currency table map
            // to a result that names the currency kind; all other ids are treated as items.
            for (int i = 0; i < melvatorData.Materials.Count; i++)
            {
                Data.CountData material = melvatorData.Materials[i];
                Data.CurrencyData currencyData;
                if (Data.ConstData.Instance.Currency.TryGetValue(material.DataId, out currencyData))
                {
                    if (!user.CheckCurrency(material.DataId, material.Count))
                    {
                        if (currencyData.Type == Types.CurrencyType.MelvatorPoint) return (Response.ResponseBase)ResultType.NotEnoughMelvatorPoint;
                        if (currencyData.Type == Types.CurrencyType.GameMoney) return (Response.ResponseBase)ResultType.NotEnoughGameMoney;
                    }
                }
                else
                {
                    if (!user.CheckSpendItem(material.DataId, material.Count)) return (Response.ResponseBase)ResultType.NotEnoughItem;
                }
            }
            // This line is reached only after every check has passed. The materials come from the
            // current level's row, so the cost is the price of leaving that level.
            user.SpendMaterials(melvatorData.Materials, null, null);
            user.EventSpendMaterials(this.GameObject, melvatorData.Materials);

            melvator.EarnLevel();

            result.Result = ResultType.OK;

            return result;
        }
    }

    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.Melvator_NameSubmit, typeof(Response.ResponseBase), Attribute.ActionInfoOption.Default)]
    public class MelvatorNameSubmitAction : ActionBase
    {
        public MelvatorNameSubmitAction(Context.BaseSessionContext context, string objectId, string text)
            : base(context)
        {
            this.ObjectId = objectId;
            this.Text = text;
        }

        public string ObjectId { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Execute only answers RunOnServer; the attribute with EmptyClient marks this action to be
        /// carried out on the server instead.
        /// </summary>
        [Melvator.Attribute.RunOnServer(Melvator.Attribute.RunOnServerType.EmptyClient)]
        public override Response.ResponseBase Execute()
        {
            return (Response.ResponseBase)ResultType.RunOnServer;
        }
    }
}

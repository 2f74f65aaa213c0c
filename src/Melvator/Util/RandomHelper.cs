/*
 * Provides per-thread random generators. RandomWrapper extends System.Random: it serializes its
 * internal state field by field and overrides Next for tiny ranges. RandomHelper gives each thread
 * its own RandomWrapper, seeded from a shared counter. Seeds differ between threads because each
 * new generator takes the next counter value atomically.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace Melvator.Util
{
    /// <summary>
    /// デフォルトコンストラクタだと、ムっちゃ遅いので
    /// "var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();" が良いらしい
    /// ただ自信はないし試していないので メンテナブルな形で実装
    /// </summary>
    [Serializable]
    public class RandomWrapper : Random, ISerializable
    {
        public RandomWrapper()
            : base()
        {
        }

        public RandomWrapper(int seed)
            : base(seed)
        {
        }

        // Random itself is not serializable on every runtime, so its state is written field by field.
        static readonly FieldInfo[] StateFields = typeof(Random).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        protected RandomWrapper(SerializationInfo info, StreamingContext context)
        {
            // Restores every instance field of Random listed in StateFields, so a deserialized
            // generator continues the same sequence as the one that was saved.
            // SerializationInfo.GetValue throws when a saved field name is absent.
            foreach (var field in StateFields)
                field.SetValue(this, info.GetValue(field.Name, field.FieldType));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes each field under its own name and type, the mirror image of the constructor
            // above.
            foreach (var field in StateFields)
                info.AddValue(field.Name, field.GetValue(this), field.FieldType);
        }

        public override int Next()
        {
            return base.Next();
        }

        // 実装カバレッジを100%にするために、意図せず使用側で呼ばれないように、すべてのオーバーロードをオーバーライドしている
        public override int Next(int maxValue)
        {
            // maxValueに0に指定されたら、意図しない値が返ってくるので、0を返す
            if (maxValue == 0 || maxValue == 1)
            {
                // A maxValue of 0 or 1 can only produce 0, so 0 is returned without advancing the
                // generator. Negative values still reach base.Next, which throws.
                return 0;
            }

            return base.Next(maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            // 上と同様意図しない値が返ってくるので、間違っていても minValue を返す
            if (minValue == maxValue || minValue + 1 == maxValue)
            {
                // Ranges that hold at most one value return minValue without advancing the
                // generator; for example, Next(3, 4) gives 3. A minValue greater than maxValue
                // still reaches base.Next, which throws.
                return minValue;
            }

            return base.Next(minValue, maxValue);
        }
    }

    /// <summary>
    /// スレッドセーフなRandomのためのヘルパー
    /// MSにある http://msdn.microsoft.com/ja-jp/library/system.random%28v=vs.110%29.aspx の推奨形
    /// 
    /// スレッドごとで別の乱数を生成させる
    /// 並列処理も可能だし、RNGCryptoServiceProviderのような高度な暗号化による高い乱数は必要ないので、解決できる
    /// </summary>
    public static class RandomHelper
    {
        /// <summary>
        /// RandomのデフォルトやSetSeedCounterで利用するシード(デフォルトはint.MaxValueのランダム値) intだからマイナスもあるよ
        /// lockが要単純な実装でもデフォルトよりは、若干速いので２シード目以降は実質primary（正とは限らないけど）class
        /// </summary>
        private static int seedCounter = new RandomWrapper().Next();

        /// <summary>
        /// 変更すると別物になるので上記のseedCounterは分けてある
        /// seedCounterスレッドごとに別のものを取得する。
        /// 乱数から呼ばれるのでLazyも使えない
        /// </summary>
        [ThreadStatic]
        private static RandomWrapper rng;

        /// <summary>
        /// スレッドごとに違ったものが取得される
        /// </summary>
        public static RandomWrapper Instance
        {
            get
            {
                if (rng == null)
                {
                    // ちょっとだけ最適化したかったので、Interlocked.Incrementに変更してみた
                    int nextSeed = Interlocked.Increment(ref seedCounter);
                    // A thread's first read creates its generator. Interlocked.Increment gives
                    // concurrent threads distinct, consecutive seeds, and wraps from int.MaxValue
                    // to int.MinValue.
                    rng = new RandomWrapper(nextSeed);
                }

                return rng;
            }
        }

        /// <summary>
        /// 任意のシードへ変更
        /// </summary>
        /// <param name="seed"></param>
        public static void SetSeedCounter(int seed)
        {
            // Affects only threads that create their generator after this call. After
            // SetSeedCounter(100), the next new thread seeds with 101 and the one after it with
            // 102, while existing generators keep their sequences.
            seedCounter = seed;
        }
    }
}
